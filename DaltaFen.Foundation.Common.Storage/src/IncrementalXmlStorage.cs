/*
 * Keeps objects in one text file as a run of StoredEntity XML fragments, each pairing an integer
 * id with a serialized object, and re-reads and parses the whole file on every read. Saving a new
 * id adds a single fragment, while updates and removals rewrite the file from the dictionary just
 * read. Removed ids are kept from reuse by a fragment holding a null entity at the highest issued
 * id; reads treat it as absent, but GetIdentifier still counts it. A shared lock object guards
 * file access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.Foundation.Common.Utils.Serialization;

namespace DaltaFen.Foundation.Common.Storage
{
    /// <summary>
    /// The compiler warns at each use of this type and points callers to SQLiteStorage.
    /// </summary>
    [Obsolete("Storage is obsolete. Use SQLiteStorage")]
    public class IncrementalXmlStorage<TObject> : IStorage<TObject>, IDisposable where TObject : class
    {
        public static readonly string StoredEntityTagName = "StoredEntity";
        private readonly string filePath;
        private readonly ISerializer serializer;
        /// <summary>
        /// Highest id issued so far, or -1 when nothing is stored; Save issues this plus one.
        /// </summary>
        private int currentIdentifier;
        /// <summary>
        /// Monitor locks are re-entrant, so SaveOrUpdate and Remove can call GetAllWithNulls while
        /// already holding this lock.
        /// </summary>
        private readonly object syncObj = new object();
        private readonly IFileSystem fileSystem = new FileSystem();
        /// <summary>
        /// Reads the file once to seed both values: entries 0 and 1 plus a null marker at 2 give
        /// Count 2 and currentIdentifier 2.
        /// </summary>
        public IncrementalXmlStorage(string filePath, ISerializer serializer)
        {
            this.filePath = filePath;
            this.serializer = serializer;
            var objects = this.GetAllWithNulls();
            this.Count = objects.Count(x => x.Value != null);
            this.currentIdentifier = GetIdentifier(objects);
        }

        /// <summary>
        /// Returns the largest key, null markers included, or -1 for an empty dictionary, so the
        /// next Save starts at 0.
        /// </summary>
        private static int GetIdentifier(IDictionary<int, TObject> objects)
        {
            return objects.Count == 0 ? -1 : objects.Max(x => x.Key);
        }

        public void Clear()
        {
            if (this.fileSystem.Exists(this.filePath))
            {
                this.fileSystem.DeleteFile(this.filePath);    
            }
            
            this.Count = 0;
            this.currentIdentifier = -1;
        }

        /// <summary>
        /// Null-valued marker entries are dropped, so callers see only ids that still hold an
        /// object.
        /// </summary>
        public IDictionary<int, TObject> GetAll()
        {
            return this.GetAllWithNulls().Where(x => x.Value != null).ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Public, with a parameterless constructor and settable properties: the shape that
        /// reflection-based XML serializers need to rebuild it.
        /// </summary>
        public class StoredEntity<T>
        {
            public int Id { get; set; }

            public T Entity { get; set; }

            public StoredEntity()
            {

            }

            public StoredEntity(int id, T entity)
            {
                this.Id = id;
                this.Entity = entity;
            }
        }

        /// <summary>
        /// Markers are filtered out before Take, so count refers to real objects; a count of zero
        /// or less yields an empty dictionary.
        /// </summary>
        public IDictionary<int, TObject> GetLast(int count)
        {
            return
                this.GetAllWithNulls().Where(x => x.Value != null).OrderByDescending(x => x.Key).Take(count).ToDictionary(
                    x => x.Key, x => x.Value);
        }

        /// <summary>
        /// A missing file reads as empty; ids that only mark an issued id come back with a null
        /// value.
        /// </summary>
        private IDictionary<int, TObject> GetAllWithNulls()
        {
            lock (this.syncObj)
            {
                if (!this.fileSystem.Exists(this.filePath))
                {
                    return new Dictionary<int, TObject>();
                }

                var content = this.fileSystem.ReadAllText(this.filePath);
                // The file holds sibling elements with no root, so they are wrapped in a List
                // element to form a document LoadXml accepts.
                string xml = "<List>" + content + "</List>";
                var xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(xml);
                var storedEntities = xmlDocument.DocumentElement.SelectNodes(StoredEntityTagName).OfType<XmlElement>();
                // ToDictionary throws if two fragments carry the same id.
                return storedEntities.Select(x => this.serializer.Deserialize(x.InnerXml)).ToDictionary(x => x.Id, x => x.Entity);
            }
        }

        /// <summary>
        /// Throws both for an id never written and for one that only holds a null marker.
        /// </summary>
        public TObject GetObject(int id)
        {
            var objects = this.GetAllWithNulls();
            if (!objects.ContainsKey(id) || objects[id] == null)
            {
                throw new ObjectNotFoundException(string.Format("Объект с идентификатором [{0}] не найден", id));
            }

            return objects[id];
        }

        public int Save(TObject entity)
        {
            lock (this.syncObj)
            {
                int id = this.currentIdentifier + 1;
                this.SaveEntity(entity, id);

                // Advanced only after the write returns, so a failed write leaves the next id
                // unchanged.
                this.currentIdentifier++;
                return this.currentIdentifier;
            }
        }

        /// <summary>
        /// Writes a single entry; SaveAll passes false here because it writes every entry itself.
        /// </summary>
        private void SaveEntity(TObject entity, int id)
        {
            using (var strm = this.fileSystem.OpenWrite(this.filePath, true))
            {
                WriteEntity(strm, id, entity);
            }

            this.Count++;
        }

        public void SaveOrUpdate(int id, TObject entity)
        {
            lock (this.syncObj)
            {
                var objects = GetAllWithNulls();

                // An unknown id is written as a new entry and can raise the counter:
                // SaveOrUpdate(10) with counter 3 makes the next Save issue 11.
                if (!objects.ContainsKey(id))
                {
                    SaveEntity(entity, id);

                    if (id > this.currentIdentifier)
                    {
                        this.currentIdentifier = id;
                    }
                }
                else
                {
                    // An existing id, a null marker included, is replaced and the whole file is
                    // rewritten.
                    objects[id] = entity;
                    SaveAll(objects);
                }   
            }
        }

        private void SaveAll(IDictionary<int, TObject> objects)
        {
            using (var strm = this.fileSystem.OpenWrite(this.filePath, false))
            {
                foreach (var entry in objects)
                {
                    WriteEntity(strm, entry.Key, entry.Value);
                }
            }
        }

        private void WriteEntity(System.IO.StreamWriter strm, int id, TObject entity)
        {
            var storedEntity = new StoredEntity<TObject>(id, entity);
            string serialized = this.serializer.Serialize(storedEntity);
            strm.WriteLine("<" + StoredEntityTagName + ">" + serialized + "</" + StoredEntityTagName + ">");
        }

        public void Remove(int id)
        {
            lock (this.syncObj)
            {
                var objects = this.GetAllWithNulls();
                if (!objects.ContainsKey(id) || objects[id] == null)
                {
                    throw new ObjectNotFoundException(string.Format("Объект с идентификатором [{0}] не найден", id));
                }

                objects.Remove(id);
                this.SaveAll(objects);

                // When the highest id is removed, the remaining maximum drops below the counter.
                // With ids 0, 1 and 2, removing 2 leaves a maximum of 1, so a null entry at 2 is
                // written and 2 is not issued again after a reload.
                if (this.currentIdentifier > GetIdentifier(objects))
                {
                    this.SaveEntity(null, this.currentIdentifier);
                }

                this.Count = objects.Count(x => x.Value != null);
            }
        }

        public int GetCurrentIdentifier()
        {
            return this.currentIdentifier;
        }

        public int Count { get; private set; }

        #region IDisposable

        public void Dispose()
        {
        }
        #endregion

        #region Сериализаторы

        /// <summary>
        /// Returns one XML element with no declaration, because the result is embedded inside the
        /// file's wrapper elements.
        /// </summary>
        public interface ISerializer
        {
            string Serialize(StoredEntity<TObject> serializableEntity);
            StoredEntity<TObject> Deserialize(string xml);
        }

        public class XmlSerializer : ISerializer
        {
            public string Serialize(StoredEntity<TObject> serializableEntity)
            {
                // Keeping only the root element's OuterXml drops any XML declaration, which would
                // make the List-wrapped document invalid.
                string serialized = XmlSerializationHelper.XmlSerialize(serializableEntity);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(serialized);
                return doc.DocumentElement.OuterXml;
            }

            public StoredEntity<TObject> Deserialize(string xml)
            {
                return XmlSerializationHelper.XmlDeserialize<StoredEntity<TObject>>(xml);
            }

        }

        public class DataContractSerializer : ISerializer
        {
            public string Serialize(StoredEntity<TObject> serializableEntity)
            {
                string serialized = DataContractSerializationHelper.DataContractSerialize(serializableEntity);
                var doc = new XmlDocument();
                doc.LoadXml(serialized);
                return doc.DocumentElement.OuterXml;
            }

            public StoredEntity<TObject> Deserialize(string xml)
            {
                return DataContractSerializationHelper.DataContractDeserialize<StoredEntity<TObject>>(xml);
            }
        }
        #endregion
    }
}
