/*
 * Yields the two candidate templates for a fiscal-printer document, in order.
 */
using System.Collections.Generic;

namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing.FiscalPrinter
{
    public class FiscalPrinterTemplateInfoGenerator : ITemplateInfoGenerator<FiscalPrinterDocumentTemplateInfo, PrintableDocument>
    {
        public IEnumerable<FiscalPrinterDocumentTemplateInfo> Generate(string documentName)
        {
            // For example, "Sale" yields "Sale.Receipt.xml" as non-fiscal, then "Sale.Check.xml"
            // as fiscal.
            yield return new FiscalPrinterDocumentTemplateInfo(documentName + ".Receipt.xml", false);
            yield return new FiscalPrinterDocumentTemplateInfo(documentName + ".Check.xml", true);
        }
    }
}
