/*
 * Holds all objects in an in-memory StorageData that its ISerializer loads at construction, and
 * hands the whole snapshot back to that serializer after each change. Ids come from the snapshot's
 * CurrentIdentifier, which only grows until Clear resets it to -1. Changes and most reads take a
 * shared lock; GetAll, Count and GetCurrentIdentifier read without it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DaltaFen.Foundation.Common.Storage
{
    [Obsolete("Storage is obsolete. Use SQLiteStorage")]
    public class Storage<TObject> : IStorage<TObject>, IDisposable
        where TObject : class
    {
        private readonly ISerializer<TObject> serializer;
        private readonly object syncObj = new object();
        /// <summary>
        /// Replaced by the deserialized snapshot in the constructor; the default covers only the
        /// time before that.
        /// </summary>
        private StorageData<TObject> storageData = new StorageData<TObject>();

        public Storage(ISerializer<TObject> serializer)
        {
            this.serializer = serializer;
            ReadDataFromFile();
        }

        public void Clear()
        {
            lock (this.syncObj)
            {
                this.storageData.Objects.Clear();
                this.storageData.CurrentIdentifier = -1;
                this.SaveStorage();
            }
        }

        /// <summary>
        /// Returns the held dictionary itself, so changes callers make through it are not persisted
        /// until the next write.
        /// </summary>
        public IDictionary<int, TObject> GetAll()
        {
            return this.storageData.Objects;
        }

        public IDictionary<int, TObject> GetLast(int count)
        {
            lock (this.syncObj)
            {
                return
                    this.storageData.Objects.OrderByDescending(x => x.Key).Take(count).ToDictionary(
                        x => x.Key, x => x.Value);
            }
        }

        public TObject GetObject(int id)
        {
            lock (this.syncObj)
            {
                if (!this.storageData.Objects.ContainsKey(id))
                {
                    throw new ObjectNotFoundException(string.Format("Объект с идентификатором [{0}] не найден", id));
                }

                return this.storageData.Objects[id];
            }
        }

        /// <summary>
        /// Starting from -1, the first Save stores under 0 and returns 0.
        /// </summary>
        public int Save(TObject entity)
        {
            lock (this.syncObj)
            {
                this.storageData.CurrentIdentifier++;
                this.storageData.Objects[this.storageData.CurrentIdentifier] = entity;
        
            this.SaveStorage();
                return this.storageData.CurrentIdentifier;
            }
        }

        /// <summary>
        /// Raising the counter keeps later Saves clear of this id: SaveOrUpdate(10) with counter 3
        /// makes the next Save return 11.
        /// </summary>
        public void SaveOrUpdate(int id, TObject entity)
        {
            lock (this.syncObj)
            {
                if (id > this.storageData.CurrentIdentifier)
                {
                    this.storageData.CurrentIdentifier = id;
                }

                this.storageData.Objects[id] = entity;
                this.SaveStorage();
            }
        }

        /// <summary>
        /// The counter is not lowered, so a removed id is not issued again.
        /// </summary>
        public void Remove(int id)
        {
            lock (this.syncObj)
            {
                if (!this.storageData.Objects.ContainsKey(id))
                {
                    throw new ObjectNotFoundException(string.Format("Объект с идентификатором [{0}] не найден", id));
                }

                this.storageData.Objects.Remove(id);
                this.SaveStorage();
            }
        }

        public int GetCurrentIdentifier()
        {
            return this.storageData.CurrentIdentifier;
        }

        /// <summary>
        /// Writes the whole snapshot, not just the change.
        /// </summary>
        private void SaveStorage()
        {
            this.serializer.Serialize(this.storageData);
        }

        private void ReadDataFromFile()
        {
            this.storageData = this.serializer.Deserialize();
        }

        public int Count
        {
            get { return this.storageData.Objects.Count; }
        }

        public void Dispose()
        {
        }   

    }
}
