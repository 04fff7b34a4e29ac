/*
 * Immutable pairing of the chosen search info with the raw template text that was read from its
 * path, before any placeholders are replaced.
 */
namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing
{
    /// <summary>
    /// Модель данных, описывающая загруженный документ по шаблону
    /// </summary>
    /// <typeparam name="TInfo">тип информации о документе</typeparam>
    public class LoadedDocumentTemplateInfo<TInfo, TDocument> where TInfo : IDocumentTemplateInfo<TDocument>
    {
        /// <summary>
        /// Информация о документе
        /// </summary>
        public DocumentSearchInfo<TInfo, TDocument> Info { get; private set; }

        /// <summary>
        /// Содержимое загруженного шаблона документа
        /// </summary>
        public string TemplateContent { get; private set; }

        /// <summary>
        /// The content is the unmodified file text. DocumentManager replaces placeholders in a copy
        /// and never changes this one.
        /// </summary>
        public LoadedDocumentTemplateInfo(DocumentSearchInfo<TInfo, TDocument> info, string templateContent)
        {
            TemplateContent = templateContent;
            Info = info;
        }
    }
}
