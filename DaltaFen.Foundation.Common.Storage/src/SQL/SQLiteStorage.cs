/*
 * Stores objects as rows of one SQLite table, Items. Each row keeps an id, the serialized object
 * as UTF-16 bytes, the type and assembly names, a creation time and a delete flag. All access goes
 * through Execute, which opens one connection lazily under a lock and rolls back when an operation
 * throws. Remove only sets the flag and new ids come from the maximum over all rows, so a removed
 * id is not reissued; Clear deletes rows outright, and ids then restart at 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.Foundation.Common.Storage;

using SQLite;

namespace DaltaFen.Foundation.Common.Storage.SQL
{
    public class SQLiteStorage<TObject> : IStorage<TObject>
        where TObject : class
    {
        private readonly string dbPath;
        private readonly ISerializer serializer;
        /// <summary>
        /// Opened by the first Execute call and reused by every later call until Dispose.
        /// </summary>
        private SQLite.SQLiteConnection connection;

        private readonly object syncObj = new object();

        public SQLiteStorage(string dbPath, ISerializer serializer)
        {
            this.dbPath = dbPath;
            this.serializer = serializer;

            this.Initialize();
        }

        private void Initialize()
        {
            // The native library must be in place before the first connection is created, which
            // happens inside the Execute call below.
            SQLiteBootstrapper.Bootstrap();

            // Creates the Items table from PersistableItem's mapping, so that later queries,
            // including the raw max(Id) query, find it.
            Execute(x => x.CreateTable<PersistableItem>());
        }

        public int GetCurrentIdentifier()
        {
            return Execute(this.SelectCurrentId);
        }

        public TObject GetObject(int id)
        {
            return Execute(x =>
                               {
                                   // Id is the primary key, so at most one row matches; a flagged
                                   // row yields null and is reported as missing.
                                   var persistableItem =
                                       x.Table<PersistableItem>().Where(q => q.Id == id).SingleOrDefault(q => !q.IsDeleted);

                                   if (persistableItem == null)
                                   {
                                       throw new ObjectNotFoundException("Object with id = " + id + "] not found");
                                   }

                                   return this.serializer.Deserialize<TObject>(persistableItem.GetData());
                               });
        }
    
        public int Save(TObject entity)
        {
            return Execute(x =>
                               {
                                   x.BeginTransaction();
                                   // Read inside the same transaction as the insert. With rows 0
                                   // and 1, the second flagged as deleted, the new id is 2.
                                   int id = this.SelectCurrentId(x) + 1;
                                   var persistableItem = new PersistableItem(id, this.serializer.Serialize(entity), typeof(TObject));
                                   x.Insert(persistableItem);
                                   x.Commit();

                                   return id;
                               });
        }

        private int SelectCurrentId(SQLite.SQLiteConnection connection)
        {
            // max returns NULL on an empty table, which maps to -1 so the first Save issues 0;
            // flagged rows still count toward the maximum.
            int? id = connection.ExecuteScalar<int?>("select max(Id) from Items");
            var noItems = !id.HasValue;
            return noItems ? -1 : id.GetValueOrDefault();
        }

        public void SaveOrUpdate(int id, TObject entity)
        {
            Execute(x =>
                        {
                            x.BeginTransaction();
                            // Matches flagged rows too, so an update can land on a removed id.
                            var item = x.Table<PersistableItem>().SingleOrDefault(q => q.Id == id);

                            if (item == null)
                            {
                                item = new PersistableItem(id, this.serializer.Serialize(entity), typeof(TObject));
                                x.Insert(item);
                            }
                            else
                            {
                                item.SetData(this.serializer.Serialize(entity));
                                // Clearing the flag brings a removed id back into reads and Count.
                                item.IsDeleted = false;
                                x.Update(item);
                            }
                            
                            x.Commit();
                        });
        }

        /// <summary>
        /// Flags every row with this id; an unknown id changes nothing and, unlike GetObject,
        /// throws nothing.
        /// </summary>
        public void Remove(int id)
        {
            Execute(x =>
                        {
                            x.BeginTransaction();

                            var items = x.Table<PersistableItem>().Where(q => q.Id == id);
                            foreach (PersistableItem item in items)
                            {
                                item.IsDeleted = true;
                                x.Update(item);
                            }

                            x.Commit();
                        });
        }

        public void Clear()
        {
            Execute(x =>
                        {
                            x.BeginTransaction();
                            // Deletes rows rather than flagging them, so SelectCurrentId returns
                            // -1 afterwards.
                            x.DeleteAll<PersistableItem>();
                            x.Commit();
                        });
        }

        public IDictionary<int, TObject> GetAll()
        {
            return Execute(x => x.Table<PersistableItem>().OrderByDescending(q => q.Id).Where(q => q.IsDeleted == false)
                .ToDictionary(i => i.Id, i => this.serializer.Deserialize<TObject>(i.GetData())));
        }

        public IDictionary<int, TObject> GetLast(int count)
        {
            // Ordering by id before Take gives the most recent ids among unflagged rows: with ids
            // 0 to 4 and 3 removed, GetLast(2) returns 4 and 2.
            return Execute(x => x.Table<PersistableItem>().OrderByDescending(q => q.Id).Where(q => q.IsDeleted == false)
                .Take(count).ToDictionary(i => i.Id, i => this.serializer.Deserialize<TObject>(i.GetData())));
        }

        public int Count
        {
            // Queried on each access, so it reflects flags set by Remove.
            get { return Execute(x => x.Table<PersistableItem>().Count(q => !q.IsDeleted)); }
        }


        public void Dispose()
        {
            if (this.connection != null)
            {
                this.connection.Dispose();
            }
        }

        /// <summary>
        /// Lets void operations share the locked path of the Func overload.
        /// </summary>
        private void Execute(Action<SQLite.SQLiteConnection> action)
        {
            Execute<object>(x =>
                                {
                                    action(x);
                                    return null;
                                });
        }
    
        /// <summary>
        /// This lock serializes every storage operation on the one shared connection.
        /// </summary>
        private T Execute<T>(Func<SQLite.SQLiteConnection, T> action)
        {
            lock(this.syncObj)
            {
                if (this.connection == null)
                {
                    this.connection = new SQLite.SQLiteConnection(this.dbPath);
                }

                try
                {
                    return action(this.connection);
                }
                catch (Exception)
                {
                    // A write that failed inside its transaction leaves the connection ready for the next one.
                    this.connection.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Mapped to Items, the table name the raw max(Id) query uses.
        /// </summary>
        [Table("Items")]
        public class PersistableItem
        {
            /// <summary>
            /// UTF-16 little-endian; GetData and SetData both use it, so stored bytes read back
            /// only with this same encoding.
            /// </summary>
            public readonly static Encoding Encoding = Encoding.Unicode;
            private string schemaVersion = "1.0";  

            [PrimaryKey, Indexed]
            public int Id { get; set; }
            public string SchemaVersion { get { return this.schemaVersion; } set { this.schemaVersion = value; } }
            public string Type { get; set; }
            public string Assembly { get; set; }
            public byte[] Data { get; set; }
            public DateTime CreationDate { get; set; }
            public bool IsDeleted { get; set; }

            /// <summary>
            /// Used by the mapping layer to materialize rows before filling their properties.
            /// </summary>
            public PersistableItem(){}

            public PersistableItem(int id, string data, Type type) 
            {
                Type = type.FullName;
                Assembly = type.Assembly.GetName().ToString();
                Id = id;
                this.SetData(data);
                CreationDate = SystemTime.Now();
                IsDeleted = false;
            }

            public string GetData()
            {
                return Encoding.GetString(this.Data);
            }

            public void SetData(string data)
            {
                this.Data = Encoding.GetBytes(data);
            }
        }
    }
}
