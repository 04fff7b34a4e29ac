/*
 * One column of a check line: it keeps the text, alignment and font size, and renders a column
 * element whose width depends on the font size and alignment.
 */
namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.PdsToXmlCheckConverter
{
    internal class CollumnElement
    {
        private readonly string alignment;
        private readonly string elementString;
        private readonly string fontSize;
        private string formatTemplate = "<column width=\"{0}\" alignment=\"{1}\">{2}</column>";

        public CollumnElement(string alignment, string elementString, string fontSize)
        {
            this.alignment = alignment;
            this.elementString = elementString;
            this.fontSize = fontSize;
        }

        public string Text
        {
            get { return elementString; }
        }
        public string ToXmlString()
        {
            // Widths are Medium 42 full, 24 left, 18 right; Small 56, 30, 26; Big 21, 11, 10. Left
            // plus right equals the full width, so a two-column line is as wide as one full line.
            // Centre and any unknown alignment take the full width, and an unknown font size
            // leaves 42 for every alignment.
            int stringLength = 42;

            // ширина столбца в xml чеке. Размер столбца задумал делать такой же как в perform, дабы тексты чеков на разных
            // устройствах были выровнены в красивые линии
            switch (fontSize)
            {
                case FontIdValues.Medium:
                    if (alignment == Alignments.Left) stringLength = 24; else
                    if (alignment == Alignments.Right) stringLength = 18;
                    break;
                case FontIdValues.Small:
                    stringLength = 56;
                    if (alignment == Alignments.Left) stringLength = 30; else
                    if (alignment == Alignments.Right) stringLength = 26;
                    break;
                case FontIdValues.Big:
                    stringLength = 21;
                    if (alignment == Alignments.Left) stringLength = 11; else
                    if (alignment == Alignments.Right) stringLength = 10;
                    break;
            }

            // SecurityElement.Escape replaces &, <, >, quotes and apostrophes in the text with XML
            // entities; the alignment attribute is written exactly as given.
            return string.Format(formatTemplate, stringLength, alignment, System.Security.SecurityElement.Escape(elementString));
        }
    }
}
