/*
 * Extension helpers used across the framework: loose conversions from object, short type names,
 * numeric suffixes of strings, transform tree walks and name lookups, RectTransform rectangles
 * computed up to the enclosing Canvas, and UI conveniences for Text and ScrollRect. The deep name
 * lookups are built on VisitTransform, which stops the whole walk as soon as its callback returns
 * false. GetRect recurses through parents, and SetRect and SetSize build on its result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Framework
{
    public static partial class ClassExtention
    {
        /// <summary>
        /// On a null receiver, the ToString call throws NullReferenceException.
        /// </summary>
        public static string AsString(this object self)
        {
            if (self is string)
            {
                return (string)self;
            }
            else
            {
                return self.ToString();
            }
        }

        /// <summary>
        /// Strings go through TryParse, so text that is not a number gives 0. Other values use
        /// Convert.ToInt32, which gives 0 for null, rounds floats to the nearest even integer on
        /// ties, and throws for values it cannot convert.
        /// </summary>
        public static int AsInt(this object self)
        {
            if (self is string)
            {
                int value = 0;
                int.TryParse((string)self, out value);
                return value;
            }
            else
            {
                return Convert.ToInt32(self);
            }
        }

        /// <summary>
        /// String parsing here uses the current culture's number format.
        /// </summary>
        public static float AsFloat(this object self)
        {
            if (self is string)
            {
                float value = 0f;
                float.TryParse((string)self, out value);
                return value;
            }
            else
            {
                return Convert.ToSingle(self);
            }
        }

        /// <summary>
        /// Keeps only the text after the last dot of the type's full name. Example:
        /// "Framework.AssetSystem" becomes "AssetSystem".
        /// </summary>
        public static string ToShortString(this Type self)
        {
            var str = self.ToString();

            if (str.LastIndexOf(".") != -1)
            {
                str = str.Substring(str.LastIndexOf(".") + 1);
            }
            return str;
        }

        /// <summary>
        /// With a prefix, drops that many leading characters without checking that they match, so
        /// "item12" with prefix "item" gives 12. Without one, only the last character is parsed, so
        /// "slot7" gives 7 and "slot17" also gives 7. int.Parse throws if the remainder is not a
        /// number.
        /// </summary>
        public static int GetIndex(this string str, string prefix = null)
        {
            string tmp = null;

            if (prefix != null)
            {
                tmp = str.Substring(prefix.Length);
            }
            else
            {
                tmp = str.Substring(str.Length - 1);
            }

            return int.Parse(tmp);
        }

        /// <summary>
        /// Depth-first, visiting a node before its children, starting with t itself. A false return
        /// from the callback ends the entire walk and propagates false to the top. A null callback
        /// visits everything and returns true.
        /// </summary>
        public static bool VisitTransform(this Transform t, OnVisitTransform cb)
        {
            if (cb != null)
            {
                if (!cb(t))
                {
                    return false;
                }
            }

            var count = t.childCount;

            for (var i = 0; i < count; i++)
            {
                if (!VisitTransform(t.GetChild(i), cb))
                {
                    return false;
                }
            }

            return true;
        }

        public static void RemoveChildren(this Transform t)
        {
            var count = t.childCount;

            // Destroy is deferred to the end of the frame, so childCount and the indices stay
            // valid while looping.
            for (var i = count - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(t.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Walks up from child through its parents. A transform counts as its own ancestor.
        /// </summary>
        public static bool IsAncestorOf(this Transform t, Transform child)
        {
            var ret = false;

            for (var tmpChild = child; tmpChild; tmpChild = tmpChild.parent)
            {
                if (tmpChild == t)
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        public static Transform[] GetChildren(this Transform t)
        {
            Transform[] ret = null;
            var count = t.childCount;

            if (count > 0)
            {
                ret = new Transform[count];

                for (var i = 0; i < count; i++)
                {
                    ret[i] = t.GetChild(i);
                }
            }
            else
            {
                ret = new Transform[0];
            }

            return ret;
        }

        public static GameObject[] GetChildrenObject(this Transform t)
        {
            GameObject[] ret = null;
            var count = t.childCount;

            if (count > 0)
            {
                ret = new GameObject[count];

                for (var i = 0; i < count; i++)
                {
                    ret[i] = t.GetChild(i).gameObject;
                }
            }
            else
            {
                ret = new GameObject[0];
            }

            return ret;
        }

        /// <summary>
        /// A shallow search checks only direct children. A deep search uses VisitTransform, which
        /// also tests t itself first and returns the first match in depth-first order. Both return
        /// null when nothing matches.
        /// </summary>
        public static Transform GetChild(this Transform t, string name, bool deep = false)
        {
            Transform ret = null;

            if (!deep)
            {
                var count = t.childCount;

                for (var i = 0; i < count; i++)
                {
                    var c = t.GetChild(i);

                    if (c.name == name)
                    {
                        return c;
                    }
                }
            }
            else
            {
                t.VisitTransform((c) =>
                {
                    if (c.name == name)
                    {
                        ret = c;
                        return false;
                    }

                    return true;
                });
            }

            return ret;
        }

        public static T GetChild<T>(this Transform t, string name, bool deep = false) where T : Component
        {
            T ret = null;

            if (!deep)
            {
                // Only the first direct child with the name is checked. If it lacks T, the result
                // is null even when a later child of the same name has T.
                var child = t.GetChild(name, false);

                if (child)
                {
                    ret = child.GetComponent<T>();
                }
            }
            else
            {
                // The deep search includes inactive objects and t itself, and matches on the name
                // of the component's GameObject.
                var children = t.GetComponentsInChildren<T>(true);

                foreach (var child in children)
                {
                    if (child.name == name)
                    {
                        ret = child;
                        break;
                    }
                }
            }

            return ret;
        }

        public static void DumpHierarchy(this Transform t)
        {
            Debug.Log(FindchildWithCondition.Instance.GetPath(t));
        }

        static Queue<Transform> queueTransform = new Queue<Transform>();

        public delegate bool OnVisitTransform(Transform t);
    }

    public static partial class ClassExtention
    {
        /// <summary>
        /// Computes the rectangle in the local space of the nearest ancestor that has a Canvas, by
        /// recursing up to it and applying each level's anchors and offsets. Example: with a parent
        /// rect of x 0 to 100, anchorMin.x 0.5, anchorMax.x 1, offsetMin.x 10 and offsetMax.x -10,
        /// the result is xMin 60 and xMax 90. A null transform gives Rect.zero.
        /// </summary>
        public static Rect GetRect(this RectTransform t)
        {
            var rect = Rect.zero;

            if (!t)
            {
                return rect;
            }

            if (!t.GetComponent<Canvas>())
            {
                var p = (RectTransform)t.parent;
                var prect = GetRect(p);

                rect.xMin = prect.xMin + prect.width * t.anchorMin.x + t.offsetMin.x;
                rect.yMin = prect.yMin + prect.height * t.anchorMin.y + t.offsetMin.y;
                rect.xMax = prect.xMin + prect.width * t.anchorMax.x + t.offsetMax.x;
                rect.yMax = prect.yMin + prect.height * t.anchorMax.y + t.offsetMax.y;
            }
            else
            {
                var trect = t.rect;
                rect.x = trect.x;
                rect.y = trect.y;
                rect.width = trect.width;
                rect.height = trect.height;
            }

            return rect;
        }

        public static void SetRect(this RectTransform t, Rect rt)
        {
            // Shifts the offsets by the distance between the wanted and current corners. Example:
            // a current xMin of 60 and a target of 50 lower offsetMin.x by 10.
            var rect = GetRect(t);

            t.offsetMin += rt.min - rect.min;
            t.offsetMax += rt.max - rect.max;
        }

        public static Vector2 GetSize(this RectTransform t)
        {
            return GetRect(t).size;
        }

        public static void SetSize(this RectTransform t, Vector2 v)
        {
            var rect = GetRect(t);
            // Changing sizeDelta by the size difference grows or shrinks the rect around its
            // pivot.
            t.sizeDelta += v - rect.size;
        }

        public static void Dump(this RectTransform t)
        {
            Debug.Log(string.Format("offset:{0}-{1}, sizeDelta:{2}", t.offsetMin, t.offsetMax, t.sizeDelta));
        }
    }

    public static partial class ClassExtention
    {
        public static T GetAddComponent<T>(this GameObject go) where T : Component
        {
            var ret = go.GetComponent<T>();

            if (!ret)
            {
                ret = go.AddComponent<T>();
            }

            return ret;
        }

        public static void SetText(this Text t, string id)
        {
            t.text = Common.String(id);
        }

        public static void SetText(this Text t, int id)
        {
            t.text = Common.String(id);
        }

        public static void SetOffset(this ScrollRect rect, Vector2 offset)
        {
            // Only x and y of the content's local position are replaced. z is kept.
            var content = rect.content;
            var pos = content.localPosition;
            pos.x = offset.x;
            pos.y = offset.y;
            content.localPosition = pos;
        }

        /// <summary>
        /// Moves the content by its overflow beyond the viewport: upward by that amount for
        /// vertical lists, left for horizontal ones. Example: a content height of 800 in a 300
        /// viewport sets y to 500. Vertical wins if both directions are enabled, and nothing moves
        /// when the content fits.
        /// </summary>
        public static void MoveToMax(this ScrollRect rect)
        {
            var offset = Vector2.zero;
            var vrect = rect.viewport.rect;
            var crect = rect.content.rect;

            if (rect.vertical)
            {
                if (crect.height > vrect.height)
                {
                    offset.y = crect.height - vrect.height;
                }
            }
            else if (rect.horizontal)
            {
                if (crect.width > vrect.width)
                {
                    offset.x = vrect.width - crect.width;
                }
            }

            if (offset.x != 0f || offset.y != 0f)
            {
                rect.SetOffset(offset);
            }
        }
    }
}
