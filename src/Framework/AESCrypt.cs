/*
 * Wraps a RijndaelManaged instance created on first use, and sets it to CBC mode with PKCS7
 * padding at construction.
 */
using System.Security.Cryptography;

namespace Framework {
    public class AESCrypt : Framework.BaseCrypt {
        // private
        RijndaelManaged impl;
        public AESCrypt() {
            // Reading Impl here creates the instance that these settings apply to.
            Impl.Mode = CipherMode.CBC;
            Impl.Padding = PaddingMode.PKCS7;
        }

        public override System.Security.Cryptography.SymmetricAlgorithm Impl {
            get {
                if (impl == null)
                    impl = new RijndaelManaged();
                return impl;
            }
        }

    }
}
