/*
 * Mutable counter whose ++ and -- change the same instance and never drop below zero, and which
 * converts to true while the count is positive.
 */
namespace Framework
{
    public class ReferenceCount
    {
        public int refCount = 0;

        public ReferenceCount()
        {

        }

        public void Clear()
        {
            refCount = 0;
        }

        public static ReferenceCount operator ++(ReferenceCount a)
        {
            ++a.refCount;
            return a;
        }

        public static ReferenceCount operator --(ReferenceCount a)
        {
            --a.refCount;
            // Extra decrements clamp at zero, so decrementing a count of 0 leaves it at 0, and it
            // still converts to false.
            if(a.refCount < 0) a.refCount = 0;
            return a;
        }

        /// <summary>
        /// 0则返回false, 非0返回true
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public static implicit operator bool(ReferenceCount a)
        {
            return a.refCount > 0;
        }

    }
}
