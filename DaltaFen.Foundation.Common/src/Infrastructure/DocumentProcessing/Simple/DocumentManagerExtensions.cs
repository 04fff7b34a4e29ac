/*
 * Adds IDocumentManager extensions that load a plain document by name from a single ".xml"
 * template. One overload takes placeholders; the other passes an empty dictionary.
 */
using System.Collections.Generic;

namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing.Simple
{
   public static class DocumentManagerExtensions
   {
      public static LoadedDocument<string> LoadSimpleDocument(this IDocumentManager manager,
         string documentName, IDictionary<string, string> placeholders)
      {
         var templateInfoGenerator = new SimpleTemplateInfoGenerator();
         return manager
            .GetReceipt<SimpleDocumentTemplateInfo, string>(documentName, templateInfoGenerator,
               placeholders);
      }

      public static LoadedDocument<string> LoadSimpleDocument(this IDocumentManager manager,
         string documentName)
      {
         // An empty dictionary rather than null, so both overloads go through the same call.
         return manager
            .LoadSimpleDocument(documentName, new Dictionary<string, string>());
      }
   }
}
