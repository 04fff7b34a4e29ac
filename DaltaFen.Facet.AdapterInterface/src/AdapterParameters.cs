/*
 * Bundles what ConventionalAdapterBase reads from an adapter: the object to publish, its service
 * entry, and the folder holding its interface file. The type argument only picks the default
 * resource folder, Resources combined with the simple name of T, which callers may replace through
 * the ResourcePath setter.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    using DaltaFen.ServiceBroker;

    public class AdapterParameters<T> : IAdapterParameters
    {
        public object PublishingObject
        {
            get; 
            private set;
        }

        public string ResourcePath
        {
            get; 
            set;
        }

        /// <summary>
        /// Always the shared interface.xml name; only the folder differs per adapter.
        /// </summary>
        public string InterfaceFileName
        {
            get
            {
                return ResourcePathBuilder.InterfaceFileName;
            }
        }

        public IServiceEntry ServiceEntry
        {
            get; 
            private set;
        }

        public AdapterParameters(T publishingObject, IServiceEntry serviceEntry)
        {
            this.PublishingObject = publishingObject;
            this.ServiceEntry = serviceEntry;
            this.ResourcePath = ResourcePathBuilder.GetAdapterResourcePath(typeof(T));
        }
    }
}
