/*
 * Read-only view of an adapter's settings: the object to publish with its service entry, the
 * resource folder, and the name of the interface file inside it.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    using DaltaFen.ServiceBroker;

    public interface IAdapterParameters
    {
        object PublishingObject
        { 
            get; 
        }

        string ResourcePath
        {
            get;
        }

        string InterfaceFileName
        { 
            get;
        }

        IServiceEntry ServiceEntry
        { 
            get;
        }
    }
}
