/*
 * Static helpers for Base64, MD5 and SHA-256 digests, and one shared cipher. Each hash object is
 * created once through HashFactory on first use and then kept. Hex strings come from
 * Common.Bytes2StringHex. Encrypt and Decrypt use whichever cipher the most recent CreateCrypt
 * call built, so CreateCrypt must run first.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

namespace Framework {
    public static class CryptoUtility {
        public static byte[] FromBase64(string base64) {
            return Convert.FromBase64String(base64);
        }

        public static string ToBase64(byte[] raw) {
            return Convert.ToBase64String(raw);
        }

        static MD5Hash md5 = null;
        public static MD5Hash MD5Hash {
            get {
                if (md5 == null) {
                    // The cast depends on HashFactory returning an MD5Hash for "md5".
                    md5 = (MD5Hash)HashFactory.Create("md5");
                }
                return md5;
            }
        }

        public static byte[] MD5(byte[] raw) {
            return MD5Hash.ComputeHash(raw);
        }

        public static string MD5String(byte[] raw) {
            return Common.Bytes2StringHex(MD5(raw));
        }


        static SHA256Hash sha256 = null;
        public static SHA256Hash SHA256Hash {
            get {
                if (sha256 == null) {
                    sha256 = (SHA256Hash)HashFactory.Create("sha256");
                }
                return sha256;
            }
        }

        public static byte[] SHA256(byte[] raw) {
            return SHA256Hash.ComputeHash(raw);
        }

        public static string SHA256String(byte[] raw) {
            return Common.Bytes2StringHex(SHA256(raw));
        }

        /// <summary>
        /// Shared by Encrypt and Decrypt. It is null until CreateCrypt builds a cipher, and each
        /// later call replaces it, with null when the name is unknown.
        /// </summary>
        static BaseCrypt crypt = null;

        /// <param name="name">aes(-default)(-keySize)(-mode)</param>
        public static BaseCrypt CreateCrypt(string name, byte[] key = null, byte[] iv = null) {
            crypt = CryptFactory.Create(name, key, iv);
            return crypt;
        }

        public static byte[] Encrypt(byte[] data) {
            return crypt.Encrypt(data);
        }

        public static byte[] Decrypt(byte[] data) {
            return crypt.Decrypt(data);
        }
    }
}
