/*
 * Base for symmetric ciphers: subclasses supply the algorithm through Impl, Key and IV are written
 * straight into it, and Encrypt or Decrypt run the whole buffer through a new transform on each
 * call.
 */
using System.Security.Cryptography;

namespace Framework {
    public class BaseCrypt {

        public BaseCrypt() {
        }

        virtual public SymmetricAlgorithm Impl {
            get;
            set;
        }

        /// <summary>
        /// KEY
        /// </summary>
        public byte[] Key {
            set { Impl.Key = value; }
        }

        /// <summary>
        /// 初始IV
        /// </summary>
        public byte[] IV {
            set { Impl.IV = value; }
        }

        virtual public byte[] Encrypt(byte[] data) {
            ICryptoTransform encryptor = Impl.CreateEncryptor();
            // TransformFinalBlock handles the entire array in one call, so padding is added on
            // encrypt and removed on decrypt according to the algorithm's padding mode.
            byte[] cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
            encryptor.Dispose();
            return cipher;
        }

        virtual public byte[] Decrypt(byte[] data) {
            ICryptoTransform decryptor = Impl.CreateDecryptor();
            byte[] plain = decryptor.TransformFinalBlock(data, 0, data.Length);
            decryptor.Dispose();
            return plain;
        }

    }
}
