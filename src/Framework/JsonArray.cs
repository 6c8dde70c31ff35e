using System.Collections.Generic;

namespace Framework
{
    /// <summary>
    /// JSON array; ToString gives the JSON text.
    /// </summary>
    public class JsonArray : List<object>
    {
        public override string ToString()
        {
            return JSON.SerializeObject(this);
        }
    }
}
