using System.Collections.Generic;

namespace Framework
{
    /// <summary>
    /// JSON object: string keys kept in the order they were added, so the int indexer and foreach
    /// follow the source text. ToString gives the JSON text.
    /// </summary>
    public class JsonObject : OrderedDictionary<string, object>
    {
        public object this[int index]
        {
            get { return GetAt(index).Value; }
        }

        public override string ToString()
        {
            return JSON.SerializeObject(this);
        }
    }
}
