using UnityEngine;
using System.IO;
using Framework;

namespace Framework {
    public static class FileUtility {

        public const string DATA_PREFIX = "data";
        public const string STREAMING_ASSETS_PREFIX = "stream";
        public const string PERSISTENT_PATH_PREFIX = "persistent";
        public const string TEMP_PATH_PREFIX = "temp";

        /// <summary>
        /// The trailing slash lets a ProtocolToPath result be joined directly to the rest of the
        /// url.
        /// </summary>
        public static string dataPath = Application.dataPath + "/";
        public static string streamPath = Application.streamingAssetsPath + "/";
        public static string persistentPath = Application.persistentDataPath + "/";
        public static string tempPath = Application.temporaryCachePath + "/";

        public static string ProtocolToPath(string url) {
            // Only the first character is examined, so each prefix constant is matched by its
            // initial letter. A scheme that starts with another letter, or a url without ://,
            // gives an empty string.
            if (url.IndexOf("://") != -1) {
                switch (url[0]) {
                    case 'd':
                        return dataPath;
                    case 's':
                        return streamPath;
                    case 'p':
                        return persistentPath;
                    case 't':
                        return tempPath;
                }
            }
            return string.Empty;
        }

        public static string FormatUrl(string url) {
            var prefixPath = ProtocolToPath(url);
            if (prefixPath.Length > 0) {
                url = prefixPath + url.Substring(url.IndexOf("://") + 3);
            }

            // parse to file:// if protocol is not set.
            if (url.IndexOf("://") == -1)
                url = "file://" + url;

            return url;
        }

        public static string PathCombine(string p1, string p2) {
            return Path.Combine(p1, p2);
        }

        public static string PathFilename(string path) {
            return Path.GetFileName(path);
        }

        public static string PathFilenameNoExt(string path) {
            return Path.GetFileNameWithoutExtension(path);
        }

        public static string[] AssetPathToUrl(string name, string dir = "res://") {
            string loadName = null;
            string loadDir = null;

            if (!dir.EndsWith("/")) {
                loadName = dir;
                loadDir = name;
            }
            else {
                loadName = dir + name;
            }

            return new string[] { loadName, loadDir };
        }

        public static bool DirExists(string path) {
            return Directory.Exists(path);
        }

        public static string[] DirFiles(string dir) {
            return Directory.GetFiles(dir);
        }

        public static bool FileExists(string path) {
            return File.Exists(path);
        }

        public static byte[] FileAllBytes(string path) {
            return File.ReadAllBytes(path);
        }

        public static string FileAllText(string path) {
            return File.ReadAllText(path);
        }

        public static string[] FileAllLines(string path) {
            return File.ReadAllLines(path);
        }

        public static void FileAllBytes(string path, byte[] bytes) {
            File.WriteAllBytes(path, bytes);
        }

        public static void FileAllText(string path, string text) {
            File.WriteAllText(path, text);
        }

        public static void FileAllLines(string path, string[] lines) {
            File.WriteAllLines(path, lines);
        }

        public delegate void FileReadDelegate(byte[] data);

        public static System.Collections.IEnumerator FileAllBytes(string path, FileReadDelegate cb) {
            // Waits for the asset system to finish loading the path, then reads its most recently
            // finished loader as a LoadWWW.
            yield return App.Asset.LoadAsync(path);
            var loader = (LoadWWW)(App.Asset.LoadedLoader);
            // When cb is null, the loaded bytes are not passed anywhere.
            if (cb != null) {
                cb(loader.LoadedBytes);
            }
        }

        public static void FileDelete(string path) {
            File.Delete(path);
        }

        public static void Init() {
        }
    }
}
