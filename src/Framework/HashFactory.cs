/*
 * Creates a hash wrapper from a case-insensitive name, "md5" or "sha256". Any other name logs an
 * error and returns null.
 */
using System;
using UnityEngine;

namespace Framework {
    public class HashFactory {
        static public BaseHash Create(string name) {
            BaseHash b = null;

            switch (name.ToLower()) {
                case "md5":
                    b = new MD5Hash();
                    break;
                case "sha256":
                    b = new SHA256Hash();
                    break;
            }

            if (b == null) {
                Debug.LogError("hash type " + name + " not found.");
                return null;
            }

            return b;
        }
    }
}
