/*
 * Reuses objects per key: Delete parks an object in the queue for its key, and New hands out a
 * parked object before creating a new one. The generic pool stores the key on objects implementing
 * IObjectPoolEntity and calls their __OnInit and __OnRemove hooks. GameObjectPool instead keeps
 * the key in the GameObject's name, loads and caches prefabs, and parents parked objects under a
 * container. Subclasses change behaviour through the virtual handle-object methods, which New and
 * Delete call in a fixed order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
    public class ObjectPool<K, V>
    {
        /// <summary>
        /// Each key has one FIFO queue that holds only parked objects; objects in use are not
        /// tracked.
        /// </summary>
        protected Dictionary<K, Queue<V>> dict = new Dictionary<K, Queue<V>>();

        public ObjectPool()
        {

        }

        /// <summary>
        /// Factory used by the base CreateObject; when it is unset, New on an empty key returns
        /// default(V).
        /// </summary>
        protected CreateDelegate OnCreate
        {
            get;
            set;
        }

        public virtual V New(K k)
        {
            V v = default(V);
            if(dict.ContainsKey(k) && dict[k].Count > 0)
            {
                Queue<V> q = dict[k];
                v = q.Dequeue();
                // Reused objects get the init hook; fresh ones from CreateObject do not, and only
                // get their key set.
                InitObject(v);
            }
            else
            {
                v = CreateObject(k);
                SetObjectKey(v, k);
            }
            return v;
        }

        public virtual void Delete(V v)
        {
            K k = GetObjectKey(v);
            Queue<V> q = null;
            if(dict.ContainsKey(k))
            {
                q = dict[k];
            }
            else
            {
                q = new Queue<V>();
                dict[k] = q;
            }
            // The remove hook runs before queuing, and the object is pooled under the key it
            // reports, not under one passed in.
            RemoveObject(v);
            q.Enqueue(v);
        }

        public virtual void Clear()
        {
            // Only forgets parked objects; no remove or destroy call is made on them.
            dict.Clear();
        }

        public virtual V CreateObject(K k)
        {
            if(OnCreate != null)
            {
                return OnCreate(k);
            }
            return default(V);
        }

        public delegate V CreateDelegate(K k);

        #region handle object

        protected virtual IObjectPoolEntity GetObjectEntity(V v)
        {
            if(v is IObjectPoolEntity)
            {
                return (IObjectPoolEntity)v;
            }
            return null;
        }

        protected virtual void InitObject(V v)
        {
            IObjectPoolEntity o = GetObjectEntity(v);
            if(o != null)
            {
                o.__OnInit();
            }
        }

        protected virtual void RemoveObject(V v)
        {
            IObjectPoolEntity o = GetObjectEntity(v);
            if(o != null)
            {
                o.__OnRemove();
            }
        }

        protected virtual void SetObjectKey(V v, K k)
        {
            IObjectPoolEntity o = GetObjectEntity(v);
            if(o != null)
            {
                o.__Key = k;
            }
        }

        protected virtual K GetObjectKey(V v)
        {
            IObjectPoolEntity o = GetObjectEntity(v);
            if(o != null)
            {
                return (K)o.__Key;
            }
            return default(K);
        }

        #endregion

    }

    public class GameObjectPool : ObjectPool<string, GameObject>
    {

        public string prefabDir = "res://";
        private Transform container;

        private Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public GameObjectPool()
        {

        }

        public Transform Container
        {
            get
            {
                // Unity's bool test on a Transform also treats a destroyed container as missing,
                // so a new one is made.
                if(!container)
                {
                    GameObject go = new GameObject(this.GetType().ToShortString());
                    container = go.transform;
                }
                return container;
            }
            set
            {
                container = value;
            }
        }

        public GameObject GetPrefab(string k)
        {
            // Prefabs are loaded once per key and cached, whether registered with AddPrefab or
            // loaded through App.Asset from prefabDir.
            if(prefabs.ContainsKey(k))
            {
                return prefabs[k];
            }
            string[] url = FileUtility.AssetPathToUrl(k, prefabDir);
            GameObject o = App.Asset.Load(url[0], url[1]) as GameObject;
            prefabs[k] = o;
            return o;
        }

        public void AddPrefab(string k, GameObject v)
        {
            prefabs[k] = v;
        }

        #region handle object

        public override GameObject CreateObject(string k)
        {
            GameObject orig =  GetPrefab(k);
            return GameObject.Instantiate(orig);
        }

        protected override IObjectPoolEntity GetObjectEntity(GameObject v)
        {
            return v.GetComponent<IObjectPoolEntity>();
        }

        protected override void SetObjectKey(GameObject v, string k)
        {
            // Overwrites the "(Clone)" name that Instantiate gives, so Delete can later read the
            // key from the name; renaming a pooled object changes the queue it returns to.
            v.name = k;
        }

        protected override string GetObjectKey(GameObject v)
        {
            return v.name;
        }

        protected override void RemoveObject(GameObject v)
        {
            // Parked objects live under the container, and InitObject detaches them to the scene
            // root when they are reused.
            v.transform.SetParent(Container);
            base.RemoveObject(v);
        }

        protected override void InitObject(GameObject v)
        {
            v.transform.SetParent(null);
            base.InitObject(v);
        }

        #endregion
    }

}
