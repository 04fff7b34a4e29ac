/*
 * Adds an IDocumentManager extension that loads a fiscal-printer document by name. It supplies a
 * generator of Receipt and Check template names and hands the placeholders to GetReceipt.
 */
using System.Collections.Generic;

namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing.FiscalPrinter
{
   public static class DocumentManagerExtensions
   {
      public static LoadedDocument<PrintableDocument> LoadFiscalPrinterDocument(this IDocumentManager manager,
         string documentName, IDictionary<string, string> placeholders)
      {
         // The generator holds no state, so a new one per call costs nothing.
         var templateInfoGenerator = new FiscalPrinterTemplateInfoGenerator();
         return manager.GetReceipt<FiscalPrinterDocumentTemplateInfo, PrintableDocument>(documentName,
            templateInfoGenerator,
            placeholders);
      }
   }
}
