/*
 * Snapshot of stored objects by id together with the highest id issued; a new instance is empty,
 * with -1.
 */
using System;
using System.Collections.Generic;

namespace DaltaFen.Foundation.Common.Storage
{
    [Serializable]
    public class StorageData<TObject>
    {
        public Dictionary<int, TObject> Objects { get; set; }
        public int CurrentIdentifier { get; set; }

        public StorageData()
        {
            this.Objects = new Dictionary<int, TObject>();
            this.CurrentIdentifier = -1;
        }
    }
}
