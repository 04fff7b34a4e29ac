/*
 * Resource that only remembers an XML file path. The file is read and deserialized on each
 * DeserializeAs call, so nothing is held open and Dispose has nothing to release.
 */
using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.Foundation.Common.Utils.Serialization;

namespace DaltaFen.Facet.WidgetInterface.Resources
{
    public class XmlFile : IResource
    {
        public XmlFile(string origin)
        {
            Origin = origin;
        }

        #region IResource Members

        public string Origin { get; private set; }

        public IResource Clone()
        {
            return new XmlFile(Origin);
        }

        public T DeserializeAs<T>() where T : class
        {
            // Reads the whole file text through FileSystem and passes it to XmlSerializationHelper
            // to build a T.
            return XmlSerializationHelper.XmlDeserialize<T>(new FileSystem().ReadAllText(Origin));
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
