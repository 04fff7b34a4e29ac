/*
 * Serializes a StorageData snapshot as XML text in one file through the base FileSerializer, which
 * receives the two static conversions below. The dictionary goes through
 * XmlSerializableStorageData because System.Xml.Serialization cannot handle IDictionary types.
 */
using System;
using System.Xml.Serialization;
using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.Foundation.Common.Utils.Serialization;

namespace DaltaFen.Foundation.Common.Storage
{
    public class XmlSerializer<TObject> : FileSerializer<StorageData<TObject>>, ISerializer<TObject>
    {
        public XmlSerializer(string fileName)
            : base(fileName, DoSerialize, DoDeserialize)
        { }

        private static StorageData<TObject> DoDeserialize(IFileSystem fs, string fileName)
        {
            // Parses the file into the XML-friendly form, then converts it back into a
            // StorageData.
            return XmlSerializationHelper.XmlDeserialize<XmlSerializableStorageData<TObject>>(fs.ReadAllText(fileName)).GetData();
        }

        private static void DoSerialize(IFileSystem fs, string fileName, StorageData<TObject> data)
        {
            // Writes the converted snapshot as the whole file text.
            fs.WriteAllText(fileName, XmlSerializationHelper.XmlSerialize(new XmlSerializableStorageData<TObject>(data)));
        }
    }

    [Serializable]
    [XmlRoot(ElementName = "StorageData")]
    public class XmlSerializableStorageData<TObject>
    {
        public SerializableDictionary<int, TObject> Objects { get; set; }
        public int CurrentIdentifier { get; set; }

        public XmlSerializableStorageData() { }

        public XmlSerializableStorageData(StorageData<TObject> data)
        {
            this.Objects = new SerializableDictionary<int, TObject>(data.Objects);
            this.CurrentIdentifier = data.CurrentIdentifier;
        }

        /// <summary>
        /// Assigns the SerializableDictionary itself as Objects, so the returned snapshot shares
        /// that instance.
        /// </summary>
        public StorageData<TObject> GetData()
        {
            return new StorageData<TObject>()
            {
                CurrentIdentifier = this.CurrentIdentifier,
                Objects = this.Objects,
            };
        }
    }
}
