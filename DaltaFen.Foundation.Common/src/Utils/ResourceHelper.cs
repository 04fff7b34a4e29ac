using System;
using System.IO;

namespace DaltaFen.Foundation.Common.Utils
{
    public static class ResourceHelper
    {
        /// <summary>
        /// Writes the manifest resource [namespace of type].[name] to a file. Returns false when the
        /// assembly holds no such resource.
        /// </summary>
        public static bool WriteResourceTo(Type type, string name, string path)
        {
            using (var stream = type.Assembly.GetManifestResourceStream(type, name))
            {
                if (stream == null)
                    return false;

                using (var file = File.Create(path))
                    stream.CopyTo(file);
                return true;
            }
        }
    }
}
