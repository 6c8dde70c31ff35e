using System.Collections;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// Loads a Resources path, blocking with LoadSync or over frames with Load.
    /// </summary>
    public class LoadRes : BaseDownloader
    {
        public LoadRes(string path) : base(path)
        {
        }

        public static UnityEngine.Object LoadSync(string path)
        {
            return Resources.Load(path);
        }

        public override IEnumerator Load()
        {
            ResourceRequest req = Resources.LoadAsync(url);
            yield return req;
            Done(req.asset);
        }
    }
}
