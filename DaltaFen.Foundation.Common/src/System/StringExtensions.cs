/*
 * Adds string extensions: F passes its arguments to string.Format, and the two checks also work on
 * a null reference, since an extension method receives it as an argument.
 */
namespace System
{
    public static class StringExtensions
    {
        public static string F(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNotNullNorEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }
    }
}
