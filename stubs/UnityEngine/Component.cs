// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine): component
// queries, enabled state, coroutines and the Invoke family by method name.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject __gameObject;

        public GameObject gameObject
        {
            get { return __gameObject; }
        }

        public Transform transform
        {
            get { return __gameObject.__transform; }
        }

        public override string name
        {
            get { return __gameObject.name; }
            set { __gameObject.name = value; }
        }

        public string tag
        {
            get { return __gameObject.tag; }
            set { __gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return __gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return __gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return __gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return __gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return __gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return __gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            // Every ancestor is searched whatever its active state; by default, Unity's
            // GetComponentInParent returns only components on active GameObjects.
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }
    }

    public class Behaviour : Component
    {
        internal bool __enabled = true;

        public bool enabled
        {
            get { return __enabled; }
            set
            {
                if (value != __enabled)
                {
                    __enabled = value;
                    Engine.EnabledChanged(this);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return __enabled && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool __awoken;
        internal bool __enableSent;
        internal bool __started;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Engine.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.CancelInvoke(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.IsInvoking(this, methodName);
        }
    }
}
