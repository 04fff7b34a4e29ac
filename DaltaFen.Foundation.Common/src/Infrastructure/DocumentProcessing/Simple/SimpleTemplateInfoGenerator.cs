/*
 * Yields a single candidate template named after the document; for example, "Invoice" gives
 * "Invoice.xml".
 */
using System.Collections.Generic;

namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing.Simple
{
    public class SimpleTemplateInfoGenerator : ITemplateInfoGenerator<SimpleDocumentTemplateInfo, string>
    {
        public IEnumerable<SimpleDocumentTemplateInfo> Generate(string documentName)
        {
            yield return new SimpleDocumentTemplateInfo(documentName + ".xml");
        }
    }
}
