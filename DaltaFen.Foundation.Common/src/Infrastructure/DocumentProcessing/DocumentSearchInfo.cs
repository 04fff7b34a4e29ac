/*
 * Pairs a template info with a directory to search. The full candidate path is computed on request
 * from the directory and the file name in the info.
 */
using System;
using System.IO;

namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing
{
    /// <summary>
    /// Модель данных, описывающая шаблон документа и путь к нему
    /// </summary>
    public class DocumentSearchInfo<TInfo, TDocument> where TInfo: IDocumentTemplateInfo<TDocument>
    {
        /// <summary>
        /// Путь к директории для поиска документа
        /// </summary>
        public string SearchDirectryPath { get; set; }

        /// <summary>
        /// Информация о документе
        /// </summary>
        public TInfo Info { get; private set; }

        /// <summary>
        /// Полный путь к документу
        /// </summary>
        public string DocumentSearchPath
        {
            // This is computed on every access. For example, "C:\Templates" and "receipt.txt" give
            // "C:\Templates\receipt.txt". If FileName is an absolute path, Path.Combine returns
            // FileName alone.
            get { return Path.Combine(SearchDirectryPath, Info.FileName); }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="searchDirectryPath">Полный путь к папке дла поиска документов</param>
        /// <param name="info">Иформация о документе</param>
        public DocumentSearchInfo(string searchDirectryPath, TInfo info)
        {
            // Only the directory is checked for null. Info is stored as given.
            if (searchDirectryPath == null)
            {
                throw new ArgumentNullException("searchDirectryPath");
            }
            SearchDirectryPath = searchDirectryPath;
            Info = info;
        }
    }
}
