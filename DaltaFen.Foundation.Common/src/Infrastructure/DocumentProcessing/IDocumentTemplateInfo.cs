/*
 * Names a template file and turns the template text into a typed document.
 */
namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing
{
    public interface IDocumentTemplateInfo<TDocument>
    {
        string FileName { get; }

        TDocument Process(string template);
    }
}
