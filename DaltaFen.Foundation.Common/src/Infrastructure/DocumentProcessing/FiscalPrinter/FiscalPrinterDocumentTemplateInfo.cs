/*
 * Describes one fiscal-printer template file and turns its text into a PrintableDocument flagged
 * as fiscal or not.
 */
using System;

namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing.FiscalPrinter
{
    public class FiscalPrinterDocumentTemplateInfo : IDocumentTemplateInfo<PrintableDocument>
    {
        public bool IsFiscal { get; private set; }
        public string FileName { get; private set; }

        public FiscalPrinterDocumentTemplateInfo(string fileName, bool isFiscal)
        {
            // A null file name fails at construction rather than later.
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            IsFiscal = isFiscal;
            FileName = fileName;
        }

        /// <summary>
        /// The template text passes through unchanged; only the IsFiscal flag is attached.
        /// </summary>
        public PrintableDocument Process(string template)
        {
            return new PrintableDocument(template, IsFiscal);
        }
    }
}
