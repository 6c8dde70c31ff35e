// Stand-in for UnityEngine.Transform and RectTransform (Unity engine): the parent/child tree,
// sibling order, positions without rotation, and UI rect geometry from anchors and offsets.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform __parent;
        internal readonly List<Transform> __children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get { return __parent; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.__parent != null)
                {
                    t = t.__parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return __children.Count; }
        }

        public Vector3 lossyScale
        {
            get
            {
                var s = localScale;
                if (__parent != null)
                {
                    var p = __parent.lossyScale;
                    s = new Vector3(s.x * p.x, s.y * p.y, s.z * p.z);
                }
                return s;
            }
        }

        public Vector3 position
        {
            get
            {
                if (__parent == null)
                {
                    return localPosition;
                }
                var p = __parent.position;
                var s = __parent.lossyScale;
                return new Vector3(p.x + localPosition.x * s.x, p.y + localPosition.y * s.y, p.z + localPosition.z * s.z);
            }
            set
            {
                localPosition = __parent == null ? value : __parent.ToLocal(value);
            }
        }

        Vector3 ToLocal(Vector3 world)
        {
            var p = position;
            var s = lossyScale;
            return new Vector3(Div(world.x - p.x, s.x), Div(world.y - p.y, s.y), Div(world.z - p.z, s.z));
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public Transform GetChild(int index)
        {
            return __children[index];
        }

        public Transform Find(string name)
        {
            if (name.StartsWith("/"))
            {
                return null;
            }
            var t = this;
            foreach (var part in name.Split('/'))
            {
                t = t.Direct(part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        Transform Direct(string name)
        {
            foreach (var c in __children)
            {
                if (c.name == name && !c.__destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == __parent)
            {
                return;
            }
            var world = position;
            bool before = gameObject.activeInHierarchy;
            if (__parent != null)
            {
                __parent.__children.Remove(this);
            }
            else
            {
                Engine.RemoveRoot(gameObject);
            }
            __parent = parent;
            if (parent != null)
            {
                parent.__children.Add(this);
                if (gameObject.__asset != parent.gameObject.__asset)
                {
                    Engine.SetAsset(gameObject, parent.gameObject.__asset);
                }
            }
            else if (!gameObject.__asset)
            {
                Engine.AddRoot(gameObject);
            }
            if (worldPositionStays)
            {
                position = world;
            }
            Engine.ActivationChanged(gameObject, before);
        }

        public int GetSiblingIndex()
        {
            return __parent != null ? __parent.__children.IndexOf(this) : Engine.RootIndex(gameObject);
        }

        public void SetSiblingIndex(int index)
        {
            if (__parent == null)
            {
                Engine.SetRootIndex(gameObject, index);
                return;
            }
            var list = __parent.__children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public void Translate(float x, float y, float z)
        {
            localPosition = new Vector3(localPosition.x + x, localPosition.y + y, localPosition.z + z);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                var offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                var offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size;
                var p = parent as RectTransform;
                if (GetComponent<Canvas>() != null && (p == null || GetComponent<Canvas>().isRootCanvas))
                {
                    var scaler = GetComponent<UI.CanvasScaler>();
                    size = scaler != null ? scaler.referenceResolution : new Vector2(Screen.width, Screen.height);
                }
                else if (p != null)
                {
                    size = Vector2.Scale(p.rect.size, anchorMax - anchorMin) + sizeDelta;
                }
                else
                {
                    size = sizeDelta;
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
    }
}
