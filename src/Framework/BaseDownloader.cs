using System;
using System.Collections;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// Base of the loaders. Yielding one in a coroutine waits until its load is done; the waiter that
    /// sees it done is told through Waited, so shared result slots are right after the yield.
    /// </summary>
    public class BaseDownloader : CustomYieldInstruction
    {
        protected string url;
        protected bool done;
        protected UnityEngine.Object loadedObject;

        public Action<BaseDownloader> Waited { get; set; }

        public BaseDownloader(string url)
        {
            this.url = url;
        }

        public string Url
        {
            get { return url; }
        }

        public bool IsDone
        {
            get { return done; }
        }

        public string Error { get; protected set; }

        public UnityEngine.Object LoadedObject
        {
            get { return loadedObject; }
        }

        public override bool keepWaiting
        {
            get
            {
                if (!done)
                {
                    return true;
                }
                if (Waited != null)
                {
                    Waited(this);
                }
                return false;
            }
        }

        public virtual IEnumerator Load()
        {
            yield break;
        }

        public void Done(UnityEngine.Object obj)
        {
            loadedObject = obj;
            done = true;
        }
    }
}
