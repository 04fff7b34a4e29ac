/*
 * Base type for check parts; each subclass renders itself as an XML fragment.
 */
namespace DaltaFen.ObveFen.Core.Protocol.PdsFormatter.PdsToXmlCheckConverter
{
    public abstract class CheckElement
    {
        public abstract string ToXmlString();
    }
}
