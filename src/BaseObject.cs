/*
 * Wraps a game entity identified by tid, whose config row is loaded from App.Config on the first
 * read of Data, using the lowercased short type name as the table. Create<T> sets tid before Init,
 * so overrides of Init can use it. Serialize and Deserialize carry only tid.
 */
using UnityEngine;
using System;
using Framework;

public class BaseObject 
{
    public string tid;

    protected JsonObject data;
    protected virtual string Table
    {
        get
        {
            return GetType().ToShortString().ToLower();
        }
    }
    public virtual JsonObject Data
    {
        get
        {
            if(data == null)
            {
                // Loaded once and cached; assigning Data replaces the cache.
                data = App.Config.GetJson(Table, tid);
            }
            return data;
        }
        set
        {
            data = value;
        }
    }
    public string Name
    {
        get
        {
            return Data.Name();
        }
    }
    public virtual string Desc
    {
        get
        {
            return Data.Desc();
        }
    }

    //============================ function =========================================
    public static T Create<T>(string tid) where T : BaseObject, new()
    {
        T ret = new T();
        ret.tid = tid;
        ret.Init();
        return ret;
    }

    public virtual void Init()
    {
    }

    public virtual string Serialize(JsonObject d = null)
    {
        bool isRoot = false;
        if(d == null)
        {
            d = new JsonObject();
            isRoot = true;
        }

        d["tid"] = tid;

        // Only the call that created the object returns JSON text; a call given a caller's object
        // writes tid into it and returns empty.
        if(isRoot)
            return d.ToString();
        return string.Empty;
    }

    public virtual void Deserialize(string s, JsonObject d = null)
    {
        if(d == null)
        {
            d = JSON.DeserializeObject<JsonObject>(s);
        }

        tid = d["tid"].AsString();
    }
}
