/*
 * String codes for the four supported interface languages, given as two-letter ISO 639-1 codes.
 */
namespace DaltaFen.ObveFen.Core.Protocol.Constants
{
    public class Languages
    {
        public static readonly string Russian = "ru";
        public static readonly string English = "en";
        public static readonly string Italian = "it";
        public static readonly string French = "fr";
    }
}
