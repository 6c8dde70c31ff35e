// Stand-in for Unity's asset loading (Unity engine): Resources (views, blank sprites, .wav clips,
// text), asset bundles (one JSON object of named views), WWW/WWWForm for file and http urls,
// scene loading by view, and the Sprite and Texture2D types.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>The file under root whose relative path matches, ignoring case as Unity does.</summary>
        internal static string FindFile(string root, string relative)
        {
            var dir = root;
            var parts = relative.Replace('\\', '/').Split('/').Where(p => p.Length > 0).ToArray();
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(dir))
                {
                    return null;
                }
                var entries = i == parts.Length - 1 ? Directory.GetFiles(dir) : Directory.GetDirectories(dir);
                var hit = entries.FirstOrDefault(e => Path.GetFileName(e) == parts[i]) ?? entries.FirstOrDefault(e => string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase));
                if (hit == null)
                {
                    return null;
                }
                dir = hit;
            }
            return dir;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>
        /// Finds only .json views, .png files as blank sprites and .wav clips, tried in that order,
        /// while Unity's Resources.Load finds any asset type; a component type gives that component
        /// of the built view's object.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            var root = Application.dataPath + "/Resources";
            bool any = type == typeof(Object);
            if (any || typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type))
            {
                var file = FindFile(root, path + ".json");
                if (file != null)
                {
                    var prefab = Cached(file, () => Views.Build(File.ReadAllText(file), Path.GetFileName(path)));
                    return typeof(Component).IsAssignableFrom(type) ? ((GameObject)prefab).GetComponent(type) : prefab;
                }
            }
            if (any || type == typeof(Sprite))
            {
                var file = FindFile(root, path + ".png");
                if (file != null)
                {
                    return Cached(file, () => new Sprite { name = Path.GetFileName(path) });
                }
            }
            if (any || type == typeof(AudioClip))
            {
                var file = FindFile(root, path + ".wav");
                if (file != null)
                {
                    return Cached(file, () => AudioClip.FromWav(Path.GetFileName(path), File.ReadAllBytes(file)));
                }
            }
            return null;
        }

        static Object Cached(string key, Func<Object> make)
        {
            if (!cache.TryGetValue(key, out var o))
            {
                o = make();
                cache[key] = o;
            }
            return o;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest();
            r.step = op =>
            {
                r.asset = Load(path, type);
                return true;
            };
            Engine.AddOperation(r);
            return r;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public sealed class Sprite : Object
    {
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4
    }

    /// <summary>A texture of blank pixels: headless there is no frame buffer to read.</summary>
    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// Format and mipmap are ignored; Unity keeps them on the texture.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipmap = false)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Copies nothing, so the pixels stay blank; Unity reads them from the active render
        /// target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        /// <summary>
        /// Always encodes an 8-bit RGB image of black pixels whatever the format, where Unity
        /// encodes the texture's real pixels; each row is one filter byte 0 and width*3 zero bytes,
        /// so a 2×1 texture gives 7 raw bytes before compression.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                raw.Write(new byte[width * 3], 0, width * 3);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            Chunk(png, "IHDR", header);
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true))
            {
                raw.Position = 0;
                raw.CopyTo(zs);
            }
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4];
            BigEndian(len, 0, data.Length);
            s.Write(len, 0, 4);
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body, 0, body.Length);
            var crc = new byte[4];
            uint c = 0xFFFFFFFF;
            foreach (var b in body)
            {
                c ^= b;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
            }
            BigEndian(crc, 0, (int)~c);
            s.Write(crc, 0, 4);
        }
    }

    /// <summary>A bundle file is one JSON object whose members are named views.</summary>
    public sealed class AssetBundle : Object
    {
        static HashSet<string> loaded = new HashSet<string>();
        Dictionary<string, string> views = new Dictionary<string, string>();
        Dictionary<string, Object> assets = new Dictionary<string, Object>();
        string key;

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var key = System.Convert.ToBase64String(SHA1.HashData(binary));
            if (loaded.Contains(key))
            {
                Debug.LogError("The AssetBundle can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var b = new AssetBundle { key = key };
            using (var doc = JsonDocument.Parse(binary))
            {
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    b.views[p.Name] = p.Value.GetRawText();
                }
            }
            loaded.Add(key);
            return b;
        }

        public Object LoadAsset(string name)
        {
            if (!assets.TryGetValue(name, out var o) && views.TryGetValue(name, out var json))
            {
                o = Views.Build(json, name);
                assets[name] = o;
            }
            return o;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name) as T;
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            var r = new AssetBundleRequest();
            r.step = op =>
            {
                r.asset = LoadAsset(name);
                return true;
            };
            Engine.AddOperation(r);
            return r;
        }

        /// <summary>
        /// The flag is ignored: views already built stay alive, while Unity with true destroys the
        /// objects loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(key);
            __destroyed = true;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public sealed class WWWForm
    {
        List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); }
        }

        internal FormUrlEncodedContent Content()
        {
            return new FormUrlEncodedContent(fields);
        }
    }

    /// <summary>file:// urls load at once; http(s) urls load on a worker and finish when the reply has come.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        Task<byte[]> task;
        byte[] data;
        string err;
        AssetBundle bundle;

        public string url { get; private set; }

        public WWW(string url) : this(url, (WWWForm)null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                task = form == null ? http.GetByteArrayAsync(url) : Post(url, form);
                return;
            }
            try
            {
                data = File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
            }
            catch (Exception e)
            {
                err = e.Message;
            }
        }

        static async Task<byte[]> Post(string url, WWWForm form)
        {
            var r = await http.PostAsync(url, form.Content());
            r.EnsureSuccessStatusCode();
            return await r.Content.ReadAsByteArrayAsync();
        }

        public bool isDone
        {
            get { return task == null || task.IsCompleted; }
        }

        /// <summary>
        /// Only 0 or 1 here; Unity reports the download's partial progress.
        /// </summary>
        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public string error
        {
            get
            {
                if (task != null && task.IsCompleted)
                {
                    return task.IsFaulted ? task.Exception.GetBaseException().Message : null;
                }
                return err;
            }
        }

        public byte[] bytes
        {
            get
            {
                if (task != null)
                {
                    return task.IsCompletedSuccessfully ? task.Result : new byte[0];
                }
                return data ?? new byte[0];
            }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && error == null && isDone)
                {
                    bundle = AssetBundle.LoadFromMemory(bytes);
                }
                return bundle;
            }
        }

        /// <summary>
        /// Does nothing, so an http request in flight runs on; Unity's Dispose aborts the download.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Takes effect at the start of the next frame: non-persistent roots go, view Scenes/name comes.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }

        /// <summary>Progress stops at 0.9 until allowSceneActivation, then the scene switches.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            op.step = o =>
            {
                // Fixed steps of 0.3 per tick, not Unity's real load progress: 0.3, 0.6, then 0.9,
                // where Math.Min caps the float sum, so with activation allowed the scene switches
                // on the third tick.
                o.progress = Math.Min(0.9f, o.progress + 0.3f);
                if (o.progress >= 0.9f && o.allowSceneActivation)
                {
                    Engine.SwitchScene(sceneName);
                    return true;
                }
                return false;
            };
            Engine.AddOperation(op);
            return op;
        }
    }
}
