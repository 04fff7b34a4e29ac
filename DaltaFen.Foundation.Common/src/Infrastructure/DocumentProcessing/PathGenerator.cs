/*
 * Pairs each candidate template info with each folder where templates are searched, giving the
 * ordered list of places a document may be loaded from. The list is produced lazily, so the
 * context paths are read on each enumeration.
 */
using System.Collections.Generic;
using System.IO;
using DaltaFen.Foundation.Common.Infrastructure.ApplicationBootstrapping;

namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing
{
    public class PathGenerator
    {
        public static readonly string DocumentTemplatesFolderName = "DocumentTemplates";

        private readonly IDaltaFenServiceContext context;
        public PathGenerator(IDaltaFenServiceContext context)
        {
            this.context = context;
        }

        public IEnumerable<DocumentSearchInfo<TInfo, TTemplate>> Generate<TInfo, TTemplate>(TInfo[] infos) where TInfo : IDocumentTemplateInfo<TTemplate>
        {
            // The folder is the outer loop. For example, infos A and B give (resources, A),
            // (resources, B), (base, A), (base, B).
            foreach (var path in GetSearchPaths())
                foreach (var info in infos)
                    yield return new DocumentSearchInfo<TInfo, TTemplate>(path, info);
        }

        private IEnumerable<string> GetSearchPaths()
        {
            // The service resources folder is listed before the service base directory.
            yield return Path.Combine(context.ServiceResourcesPath, DocumentTemplatesFolderName);
            yield return Path.Combine(context.ServiceBaseDirectory, DocumentTemplatesFolderName);
        }
    }
}
