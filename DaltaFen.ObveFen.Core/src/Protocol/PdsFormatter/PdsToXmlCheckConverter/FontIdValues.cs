/*
 * Font size names written into each line's fontSize attribute and used to choose column widths.
 */
namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.PdsToXmlCheckConverter
{
    public class FontIdValues
    {
        public const string Medium = "Medium";
        public const string Small = "Small";
        public const string Big = "Big";
    }
}
