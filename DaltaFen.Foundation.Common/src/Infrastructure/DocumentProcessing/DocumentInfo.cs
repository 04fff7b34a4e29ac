/*
 * Serializable record of a document template's path and its fiscal flag. Both values are written
 * as XML elements.
 */
using System;
using System.Xml.Serialization;

namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing
{
    /// <summary>
    /// Информация о документе
    /// </summary>
    [Serializable]
    public class DocumentInfo
    {
        /// <summary>
        /// Путь к шаблону документу
        /// </summary>
        [XmlElement]
        public string TemplatePath { get; set; }

        /// <summary>
        /// Признак того, документ является фискальным
        /// </summary>
        [XmlElement]
        public bool IsFiscal { get; set; }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances.
        /// </summary>
        public DocumentInfo()
        {
        }

        public DocumentInfo(string templatePath, bool isFiscal)
        {
            TemplatePath = templatePath;
            IsFiscal = isFiscal;
        }
    }
}
