/*
 * Supplies SHA-256 to BaseHash through a SHA256Managed instance that is created on the first
 * access of Impl and reused afterwards.
 */
using System.Security.Cryptography;

namespace Framework {
    public class SHA256Hash : BaseHash {
        private SHA256Managed impl;
        public SHA256Hash() {

        }
        public override HashAlgorithm Impl {
            get {
                if (impl == null)
                    impl = new SHA256Managed();
                return impl;
            }
        }
    }
}
