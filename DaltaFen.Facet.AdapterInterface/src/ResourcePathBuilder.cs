/*
 * Builds adapter resource paths relative to the application folder: the resource folder is
 * Resources combined with the adapter name, and the interface file is interface.xml inside it. The
 * Type overloads use Type.Name, so for a type MyAdapter the file path is
 * Resources\MyAdapter\interface.xml on Windows.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    using System;
    using System.IO;

    public static class ResourcePathBuilder
    {
        public static readonly string InterfaceFileName = "interface.xml";
        public static readonly string ResourceFolderName = "Resources";

        public static string GetAdapterResourcePath(this string adapterName)
        {
            return Path.Combine(ResourceFolderName, adapterName);
        }

        /// <summary>
        /// Type.Name omits the namespace and, for generic types, includes the arity suffix, as in
        /// List`1.
        /// </summary>
        public static string GetAdapterResourcePath(this Type adapterType)
        {
            return GetAdapterResourcePath(adapterType.Name);
        }

        public static string GetAdapterInterfaceFilePath(this Type adapterType)
        {
            return Path.Combine(adapterType.GetAdapterResourcePath(), InterfaceFileName);
        }

        public static string GetAdapterInterfaceFilePath(this string adapterName)
        {
            return Path.Combine(adapterName.GetAdapterResourcePath(), InterfaceFileName);
        }
    }
}
