/*
 * Supplies MD5 to BaseHash through an MD5CryptoServiceProvider that is created on the first access
 * of Impl and reused afterwards.
 */
using System.Security.Cryptography;

namespace Framework {
    public class MD5Hash : Framework.BaseHash {
        private MD5CryptoServiceProvider impl;
        public MD5Hash() {
        }

        public override HashAlgorithm Impl {
            get {
                if (impl == null)
                    impl = new MD5CryptoServiceProvider();

                return impl;
            }
        }
    }
}
