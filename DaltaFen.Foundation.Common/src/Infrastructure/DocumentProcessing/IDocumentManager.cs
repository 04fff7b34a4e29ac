/*
 * Loads a named receipt document from the template infos that a generator produces and a
 * placeholder map, and returns it as a LoadedDocument.
 */
using System.Collections.Generic;

namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing
{
    public interface IDocumentManager
    {
        LoadedDocument<TDocument> GetReceipt<TInfo, TDocument>(string documentName, ITemplateInfoGenerator<TInfo, TDocument> templateInfoGenerator, IDictionary<string, string> placeholders)
            where TInfo : IDocumentTemplateInfo<TDocument>;
    }
}
