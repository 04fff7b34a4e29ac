/*
 * Immutable result of DocumentManager.GetReceipt. It holds the finished document and the path of
 * the template it came from.
 */
namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing
{
    /// <summary>
    /// Загруженный документ
    /// </summary>
    /// <typeparam name="TDocument">Тип загруженного документа</typeparam>
    public class LoadedDocument<TDocument>
    {
        /// <summary>
        /// Путь к загруженному документу
        /// </summary>
        public string DocumentPath { get; private set; }

        /// <summary>
        /// Загруженный документ
        /// </summary>
        public TDocument Content { get; private set; }

        /// <summary>
        /// documentPath is the candidate path that was actually loaded, not the whole list of
        /// candidates.
        /// </summary>
        public LoadedDocument(string documentPath, TDocument document)
        {
            DocumentPath = documentPath;
            Content = document;
        }
    }
}
