/*
 * Turns an interface XML element into the widgets and style source of an
 * InterfaceDeserializationResult.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    using System.Xml;

    public interface IInterfaceBuilder
    {
        InterfaceDeserializationResult Deserialize(XmlElement interfaceNode);
    }
}
