/*
 * Common contract of the storages here: objects keyed by integer ids, where Save issues the next
 * id, plus lookup, update, removal, bulk reads and a live count.
 */
using System;
using System.Collections.Generic;

namespace DaltaFen.Foundation.Common.Storage
{
    public interface IStorage<TObject> : IDisposable
        where TObject : class
    {
        int GetCurrentIdentifier();

        TObject GetObject(int id);

        int Save(TObject entity);

        void SaveOrUpdate(int id, TObject entity);

        void Remove(int id);

        void Clear();

        IDictionary<int, TObject> GetAll();

        IDictionary<int, TObject> GetLast(int count);

        int Count { get; }
    }
}
