/*
 * Loads the text of the first template file that exists among an ordered list of candidate paths.
 * It checks which file exists through IFileSystem and then reads it. If no candidate exists, it
 * throws DocumentTemplateNotFoundException. Read errors other than a missing file are wrapped in
 * DocumentCreationException.
 */
using System;
using System.IO;
using System.Linq;

namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing
{
    /// <summary>
    /// Компонента для загрузки типизированного документа
    /// </summary>
    public class DocumentLoader
    {
        private readonly IFileSystem fileSystem;

        public DocumentLoader(IFileSystem fileSystem)
        {
            this.fileSystem = fileSystem;
        }

        /// <summary>
        /// Загрузить первый существующий документ
        /// </summary>
        /// <param name="infos">Информация о документах</param>
        /// <typeparam name="TDocument">Тип документов</typeparam>
        /// <returns>Первый существующий типизированный документ</returns>
        /// <exception cref="DocumentTemplateNotFoundException">В случае, когда ни один из документов не существует в системе</exception>
        public LoadedDocumentTemplateInfo<TInfo, TDocument> LoadFirstExistingFrom<TInfo, TDocument>
            (DocumentSearchInfo<TInfo, TDocument>[] infos)
            where TInfo : IDocumentTemplateInfo<TDocument>
        {
            // This throws DocumentTemplateNotFoundException before any read is attempted if none
            // of the paths exist.
            DocumentSearchInfo<TInfo, TDocument> templateInfo = GetFirstExistingFrom(infos);

            try
            {
                string content = fileSystem.ReadAllText(templateInfo.DocumentSearchPath);
                return new LoadedDocumentTemplateInfo<TInfo, TDocument>(templateInfo, content);
            }
            catch (FileNotFoundException)
            {
                // The file was present when checked but missing when read. The whole list is
                // searched again from the start, so a later candidate, or the same one if it has
                // reappeared, is used.
                return LoadFirstExistingFrom(infos);
            }
            catch (Exception e)
            {
                // Any other read failure is wrapped together with the path that was attempted.
                throw new DocumentCreationException("Could not load document from " + templateInfo.DocumentSearchPath, e);
            }
        }

        /// <summary>
        /// Получить информацию о первом существующем документе
        /// </summary>
        /// <param name="documentInfos">Информация о документах</param>
        /// <typeparam name="TDocument">Тип документов</typeparam>
        /// <returns>Информация о первом существующем документе</returns>
        /// <exception cref="DocumentTemplateNotFoundException">В случае, когда ни один из документов не существует в системе</exception>
        private DocumentSearchInfo<TInfo, TDocument> GetFirstExistingFrom<TInfo, TDocument>
            (DocumentSearchInfo<TInfo, TDocument>[] documentInfos)
            where TInfo : IDocumentTemplateInfo<TDocument>
        {
            // The order of the array is the order of priority. Checking stops at the first path
            // that exists.
            DocumentSearchInfo<TInfo, TDocument> info =
                documentInfos.FirstOrDefault(x => fileSystem.Exists(x.DocumentSearchPath));
            if (info == null)
            {
                // The message lists every candidate path, one per line, after the heading line.
                string candidateList = string.Join(Environment.NewLine, documentInfos.Select(x => x.DocumentSearchPath).ToArray());
                throw new DocumentTemplateNotFoundException("Could not load any of template files. Candidates are:" + Environment.NewLine + candidateList);
            }

            return info;
        }
    }
}
