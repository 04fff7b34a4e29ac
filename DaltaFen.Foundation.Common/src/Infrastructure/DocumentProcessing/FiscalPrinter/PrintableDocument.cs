/*
 * Holds document XML text and a fiscal flag; the parameterless constructor leaves the text null
 * and the flag false.
 */
namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing.FiscalPrinter
{
    public class PrintableDocument
    {
        public string XmlText { get; private set; }
        public bool IsFiscal { get; private set; }

        public PrintableDocument()
        {
        }

        public PrintableDocument(string documentXml, bool isFiscal)
        {
            XmlText = documentXml;
            IsFiscal = isFiscal;
        }
    }
}
