namespace Framework
{
    public static partial class ClassExtention
    {
        /// <summary>
        /// Short forms of G.S and G.F: 2083.S(), 3021.F(a, b), "{0}".F(a).
        /// </summary>
        public static string S(this int id)
        {
            return G.S(id);
        }

        public static string F(this int formatId, params object[] args)
        {
            return G.F(formatId, args);
        }

        public static string F(this string format, params object[] args)
        {
            return G.F(format, args);
        }
    }
}
