/*
 * Short aliases that forward to Common's localized lookup: S(id) returns the text for id in the
 * current language, and F formats with a literal format or one looked up by id.
 */
namespace Framework
{
    public static class G
    {
        public static string S(string id)
        {
            return Common.String(id);        
        }


        public static string S(int id)
        {
            return Common.String(id);
        }


        public static string F(string format, params object[] args)
        {
            return Common.StringFormat(format, args);
        }


        public static string F(int formatId, params object[] args)
        {
            return Common.StringFormat(formatId, args);
        }

    }
}
