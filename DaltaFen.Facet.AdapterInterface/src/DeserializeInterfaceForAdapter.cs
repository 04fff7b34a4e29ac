/*
 * Loads and deserializes an adapter's interface file by adapter name: the constructor rejects null
 * arguments, and Execute builds the relative path from Resources, the adapter name and
 * interface.xml, opens it through FileSystem and passes the root element to the IInterfaceBuilder.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    using System;
    using DaltaFen.Foundation.Common.Infrastructure;

    public class DeserializeInterfaceForAdapter
    {
        private readonly string adapterName;
        private readonly IInterfaceBuilder interfaceBuilder;
        private readonly FileSystem fs = new FileSystem();

        public DeserializeInterfaceForAdapter(string adapterName, IInterfaceBuilder interfaceBuilder)
        {
            if (adapterName == null)
            {
                throw new ArgumentNullException("adapterName");
            }

            if (interfaceBuilder == null)
            {
                throw new ArgumentNullException("interfaceBuilder");
            }

            this.adapterName = adapterName;
            this.interfaceBuilder = interfaceBuilder;
        }

        public InterfaceDeserializationResult Execute()
        {
            // Unlike ConventionalAdapterBase.Initialize, no application base directory is
            // prepended; the path stays relative, e.g. Resources\Shop\interface.xml for adapter
            // name Shop.
            var path = ResourcePathBuilder.GetAdapterInterfaceFilePath(this.adapterName);
            var xmlDocument = this.fs.OpenXml(path);
            return this.interfaceBuilder.Deserialize(xmlDocument.DocumentElement);
        }
    }
}
