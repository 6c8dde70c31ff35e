/*
 * Base for hash algorithms: subclasses supply Impl, and ComputeHash passes the whole buffer to it.
 */
using System.Security.Cryptography;

namespace Framework {
    public class BaseHash {
        public BaseHash() {
        }

        virtual public HashAlgorithm Impl { get; set; }

        virtual public byte[] ComputeHash(byte[] data) {
            return Impl.ComputeHash(data);
        }
    }
}
