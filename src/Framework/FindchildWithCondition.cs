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
            var names = new List<string>();

            // Gathers names from t up to the root, then joins them root first with "/".
            for (; t; t = t.parent)
            {
                names.Add(t.name);
            }

            var path = string.Empty;

            for (var i = names.Count - 1; i >= 0; i--)
            {
                if (path.Length == 0)
                {
                    path = names[i];
                }
                else
                {
                    path = path + "/" + names[i];
                }
            }

            return path;
        }
    }
}
