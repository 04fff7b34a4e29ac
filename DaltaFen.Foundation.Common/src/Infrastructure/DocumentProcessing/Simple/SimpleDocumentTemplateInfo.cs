/*
 * Names one plain template file, rejecting a null name, and returns the template text unchanged as
 * the processed document.
 */
using System;

namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing.Simple
{
    public class SimpleDocumentTemplateInfo : IDocumentTemplateInfo<string>
    {
        public string FileName { get; private set; }

        public SimpleDocumentTemplateInfo(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            FileName = fileName;
        }

        public string Process(string template)
        {
            return template;
        }
    }
}
