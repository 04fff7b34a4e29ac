/*
 * Builds a printable receipt from a template file. The template generator lists template infos for
 * a document name, and PathGenerator turns them into candidate paths. DocumentLoader reads the
 * first one that exists. Personalization properties are combined with the caller's placeholders,
 * every "${key}" in the text is replaced, and the template info's Process turns the text into
 * TDocument. The result records which file was used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaltaFen.Foundation.Common.Infrastructure.ApplicationBootstrapping;
using DaltaFen.Foundation.Common.Utils;

namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing
{
    /// <summary>
    /// Менеджер документов приложения
    /// </summary>
    public class DocumentManager : IDocumentManager
    {
        private readonly IFileSystem fileSystem;
        private readonly IDaltaFenServiceContext context;
        private readonly PersonalizationPropertiesManager personalizationPropertiesManager;

        public DocumentManager(IFileSystem fileSystem, IDaltaFenServiceContext context)
        {
            // Both dependencies are required, because the personalization manager below is built
            // from them right away.
            if (fileSystem == null)
            {
                throw new ArgumentNullException("fileSystem");
            }
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            this.fileSystem = fileSystem;
            this.context = context;

            // The personalization manager gets the product's settings and installation paths from
            // the context.
            personalizationPropertiesManager = new PersonalizationPropertiesManager(
                fileSystem,
                context.ProductSettingsPath,
                context.ProductInstallationPath);
        }

        /// <summary>
        /// Получить чек
        /// </summary>
        /// <typeparam name="TInfo">Тип информации о чеке</typeparam>
        /// <typeparam name="TDocument">Тип чека</typeparam>
        /// <param name="documentName">Название документа</param>
        /// <param name="templateInfoGenerator">Генератор информации о документах</param>
        /// <param name="placeholders">Плейсхолдеры в шаблоне и их значения</param>
        /// <returns>Отпечатываемый чек</returns>
        public LoadedDocument<TDocument> GetReceipt<TInfo, TDocument>(
            string documentName,
            ITemplateInfoGenerator<TInfo, TDocument> templateInfoGenerator,
            IDictionary<string, string> placeholders)
            where TInfo : IDocumentTemplateInfo<TDocument>
        {
            if (documentName == null)
            {
                throw new ArgumentNullException("documentName");
            }
            if (templateInfoGenerator == null)
            {
                throw new ArgumentNullException("templateInfoGenerator");
            }
            if (placeholders == null)
            {
                throw new ArgumentNullException("placeholders");
            }

            // The steps must run in this order: generate the candidate paths, load the first
            // existing template, merge the placeholders, then substitute them and process the
            // text.
            DocumentSearchInfo<TInfo, TDocument>[] documentInfos = GenerateInfos(documentName, templateInfoGenerator);
            LoadedDocumentTemplateInfo<TInfo, TDocument> documentTemplate = LoadDocument(documentInfos);
            // The loaded properties and the caller's placeholders are combined with Merge. The
            // merged dictionary is what gets substituted.
            IDictionary<string, string> mergedPlaceholders = 
                personalizationPropertiesManager.LoadProperties().Merge(placeholders);
            // The path recorded in the result is the candidate that was actually loaded.
            return new LoadedDocument<TDocument>(documentTemplate.Info.DocumentSearchPath, ToPrintableDocument(documentTemplate, mergedPlaceholders));
        }

        private DocumentSearchInfo<TInfo, TDocument>[] GenerateInfos<TInfo, TDocument> 
            (string documentName, ITemplateInfoGenerator<TInfo, TDocument> templateInfoGenerator)
            where TInfo : IDocumentTemplateInfo<TDocument>
        {
            // The generator's sequence is read once into an array, so that its order is fixed
            // before paths are generated.
            TInfo[] documentTemplateInfos = templateInfoGenerator.Generate(documentName).ToArray();
            var pathGenerator = new PathGenerator(context);
            return pathGenerator.Generate<TInfo, TDocument>(documentTemplateInfos).ToArray();
        }

        private LoadedDocumentTemplateInfo<TInfo, TDocument> LoadDocument<TInfo, TDocument>(DocumentSearchInfo<TInfo, TDocument>[] infos) where TInfo : IDocumentTemplateInfo<TDocument>
        {
            // A new loader is made on each call and shares this manager's file system.
            var documentLoader = new DocumentLoader(fileSystem);
            return documentLoader.LoadFirstExistingFrom(infos);
        }

        private static TDocument ToPrintableDocument<TInfo, TDocument>(
            LoadedDocumentTemplateInfo<TInfo, TDocument> documentTemplate, 
            IDictionary<string, string> placeholders)
            where TInfo: IDocumentTemplateInfo<TDocument>
        {
            string documentContent = documentTemplate.TemplateContent;
            foreach (var placeholder in placeholders)
            {
                // Every occurrence is replaced, in the dictionary's enumeration order. For
                // example, the pair Total → 12.50 turns each "${Total}" into "12.50". A
                // placeholder that has no key stays in the text. A value that contains "${X}" is
                // expanded only if X is replaced after it.
                documentContent = documentContent.Replace("${" + placeholder.Key + "}", placeholder.Value);
            }

            // The filled text is passed to the template info's Process, which produces the
            // TDocument.
            return documentTemplate.Info.Info.Process(documentContent);
        }
    }
}
