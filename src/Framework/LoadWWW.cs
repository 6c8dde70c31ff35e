using System.Collections;
using System.Threading;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// Loads a url through WWW: s://, p://, d://, t:// and plain paths as files, http as a request.
    /// An asset bundle file is read as Bundle.
    /// </summary>
    public class LoadWWW : BaseDownloader
    {
        WWW www;

        public LoadWWW(string url) : base(url)
        {
        }

        public byte[] LoadedBytes
        {
            get { return www != null ? www.bytes : null; }
        }

        public string LoadedText
        {
            get { return www != null ? www.text : null; }
        }

        public AssetBundle Bundle
        {
            get { return www != null ? www.assetBundle : null; }
        }

        /// <summary>
        /// Blocks until the reply is in; a form makes it a POST.
        /// </summary>
        public static WWW LoadSync(string url, WWWForm form = null)
        {
            url = FileUtility.FormatUrl(url);
            WWW www = form == null ? new WWW(url) : new WWW(url, form);
            while (!www.isDone)
            {
                Thread.Sleep(1);
            }
            return www;
        }

        public override IEnumerator Load()
        {
            www = new WWW(FileUtility.FormatUrl(url));
            yield return www;
            Error = www.error;
            if (Error != null)
            {
                Debug.LogWarning(string.Format("load {0} failed: {1}", url, Error));
            }
            Done(null);
        }
    }
}
