/*
 * Alignment names written into each column's alignment attribute and compared against when columns
 * are placed.
 */
namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.PdsToXmlCheckConverter
{
    public class Alignments
    {
        public static readonly string Center = "center";
        public static readonly string Left = "left";
        public static readonly string Right = "right";
    }
}
