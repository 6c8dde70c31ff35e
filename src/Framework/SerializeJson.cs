/*
 * Base class for objects that save themselves as JSON of their public members and load by
 * overwriting those members in place; a null or empty string leaves them unchanged.
 */
using System;
using UnityEngine;

namespace Framework
{
    [Serializable]
    public class SerializeJson : ISerialize
    {
        public SerializeJson()
        {

        }

        public virtual string Serialize()
        {
            return Serialization.ToJson(this);
        }

        public virtual void Deserialize(string s = "")
        {
            if(s != null && s.Length > 0)
            {
                Serialization.FromJsonOverwrite(s, this);
            }
        }
    }
}
