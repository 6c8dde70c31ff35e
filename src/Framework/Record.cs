using UnityEngine;

namespace Framework
{
    /// <summary>
    /// Values kept across launches in the engine's player prefs. Get returns def for a key never
    /// set.
    /// </summary>
    public static class Record
    {
        public static int Get(string key, int def)
        {
            return PlayerPrefs.GetInt(key, def);
        }

        public static string Get(string key, string def)
        {
            return PlayerPrefs.GetString(key, def);
        }

        public static void Set(string key, int v)
        {
            PlayerPrefs.SetInt(key, v);
        }

        public static void Set(string key, string v)
        {
            PlayerPrefs.SetString(key, v);
        }
    }
}
