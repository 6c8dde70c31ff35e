/*
 * Builds a cipher from a dash-separated name such as "aes-256-ecb". The first part selects the
 * class, the second sets the key size and the third sets the cipher mode. Key and IV are applied
 * last.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

namespace Framework {
    public class CryptFactory {
        /// <param name="name">aes(-default)(-keySize)(-mode)</param>
        static public BaseCrypt Create(string name, byte[] key = null, byte[] iv = null) {
            string[] nameInfo = name.Split(new char[] { '-' });
            BaseCrypt c = null;

            switch (nameInfo[0].ToLower()) {
                case "aes":
                    c = new AESCrypt();
                    break;
            }

            if (c == null) {
                Debug.LogError("crypt type " + name + " not found.");
                return null;
            }

            SymmetricAlgorithm s = c.Impl;
            if (nameInfo.Length > 1) {
                // A key-size part that is not numeric makes int.Parse throw.
                s.KeySize = int.Parse(nameInfo[1]);
            }

            if (nameInfo.Length > 2) {
                int idx = Array.IndexOf(modes, nameInfo[2].ToLower());
                if (idx != -1) {
                    // CipherMode values start at 1 in the order CBC, ECB, OFB, CFB, CTS, so "ecb"
                    // at index 1 maps to 2, which is ECB. An unknown mode name keeps the CBC set
                    // by AESCrypt.
                    s.Mode = (CipherMode)(idx + 1);
                }
            }

            if (key != null) {
                c.Key = key;
            }

            if (iv != null) {
                c.IV = iv;
            }
            return c;
        }

        static string[] modes = new string[] { "cbc", "ecb", "ofb", "cfb", "cts" };
    }
}
