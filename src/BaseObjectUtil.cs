/*
 * Extension methods read a config row's name or desc field; a value that parses as an integer is
 * passed to G.S as an index instead of returned.
 */
using UnityEngine;
using Framework;

public static class BaseObjectUtil
{
    public static string Name(this JsonObject self)
    {
        int index = -1;
        string name = self["name"].AsString();
        if (int.TryParse(name, out index))
        {
            return G.S(index);
        }
        return name;
    }

    public static string Desc(this JsonObject self)
    {
        int index = -1;
        string desc = self["desc"].AsString();
        if (int.TryParse(desc, out index))
        {
            return G.S(index);
        }
        return desc;
    }
}
