using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// Gives a transform's root-first path, e.g. "UIContainer0/UIGame/bg".
    /// </summary>
    public class FindchildWithCondition
    {
        public static readonly FindchildWithCondition Instance = new FindchildWithCondition();

        public string GetPath(Transform t)
        {
            var queue = new List<string>();

            // Gathers names from t up to the root, then joins them root first with "/".
            for (; t; t = t.parent)
            {
                queue.Add(t.name);
            }

            var str = string.Empty;

            for (var i = queue.Count - 1; i >= 0; i--)
            {
                if (str.Length == 0)
                {
                    str = queue[i];
                }
                else
                {
                    str = str + "/" + queue[i];
                }
            }

            return str;
        }
    }
}
