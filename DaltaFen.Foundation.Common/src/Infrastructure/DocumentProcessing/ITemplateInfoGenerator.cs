/*
 * Yields the template infos for a document name; the constraint ties each info to the TTemplate
 * document type.
 */
using System.Collections.Generic;

namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing
{
    public interface ITemplateInfoGenerator<TInfo, TTemplate>
        where TInfo : IDocumentTemplateInfo<TTemplate>
    {
        IEnumerable<TInfo> Generate(string documentName);
    }
}
