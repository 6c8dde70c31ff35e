/*
 * Treats two JSON objects as equal when their "id" fields read as the same integer, so hashed
 * collections key them by id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Framework;

public class JsonObjectComparer : IEqualityComparer<JsonObject> 
{
    #region IEqualityComparer Members
    
    public bool Equals(JsonObject x, JsonObject y)
    {
        // A null equals only a null.
        if(x==null || y==null)
            return x==y;
        return x["id"].AsInt() == y["id"].AsInt();
    }
    
    public int GetHashCode(JsonObject obj)
    {
        if(obj == null)
            return 0;
		// Hashes only the integer id, matching Equals.
		return obj["id"].AsInt().GetHashCode();
    }
    
    #endregion
}
