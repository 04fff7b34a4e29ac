/*
 * Tests the storage classes on a fresh temporary directory per test, created in the constructor
 * and deleted in Dispose. xUnit makes a new instance for each test, so every test starts with an
 * empty file. The storage-kind theories get their kinds from Kinds, and Open turns each kind into
 * a storage on the same file; opening again checks what a new storage reads back. The SQLite tests
 * build their storage directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DaltaFen.Foundation.Common.Storage;
using DaltaFen.Foundation.Common.Storage.SQL;
using Xunit;

namespace DaltaFen.Tests.Storage
{
    public class StorageTests : IDisposable
    {
        [Serializable]
        public class Item
        {
            public string Name { get; set; }
        }

        public class SpecialItem : Item { }

        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// This property hides System.IO.File inside the class, which is why the file API is
        /// written out in full below.
        /// </summary>
        private string File => Path.Combine(dir, "store");

        public StorageTests()
        {
            Directory.CreateDirectory(dir);
        }

        public static readonly TheoryData<string> Kinds = new TheoryData<string> { "Xml", "DataContract", "Binary", "IncXml", "IncDataContract" };

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private IStorage<Item> Open(string kind)
        {
            switch (kind)
            {
                case "Xml": return new Storage<Item>(new XmlSerializer<Item>(File));
                case "DataContract": return new Storage<Item>(new DataContractSerializer<Item>(File));
                case "Binary": return new Storage<Item>(new BinarySerializer<Item>(File));
                case "IncXml": return new IncrementalXmlStorage<Item>(File, new IncrementalXmlStorage<Item>.XmlSerializer());
                // The default branch covers "IncDataContract".
                default: return new IncrementalXmlStorage<Item>(File, new IncrementalXmlStorage<Item>.DataContractSerializer());
            }
        }

        private static string Names(IDictionary<int, Item> items)
        {
            // Orders by id, so a dictionary {2: c, 1: B} gives "1=B,2=c" whatever the enumeration
            // order.
            return string.Join(",", items.OrderBy(x => x.Key).Select(x => x.Key + "=" + x.Value.Name));
        }

        // L5: objects are kept, updated and removed, and a new storage on the same file sees them.
        [Theory]
        [MemberData(nameof(Kinds))]
        public void KeepsUpdatesRemovesAndReloads(string kind)
        {
            var s = Open(kind);
            // Ids are handed out from 0 upward.
            Assert.Equal(0, s.Save(new Item { Name = "a" }));
            Assert.Equal(1, s.Save(new Item { Name = "b" }));
            Assert.Equal(2, s.Save(new Item { Name = "c" }));
            // SaveOrUpdate on an existing id replaces the object stored there.
            s.SaveOrUpdate(1, new Item { Name = "B" });
            s.Remove(0);

            // A second storage on the same file must see the update and the removal.
            s = Open(kind);
            Assert.Equal("1=B,2=c", Names(s.GetAll()));
            // GetLast(1) returns the item with the highest id.
            Assert.Equal("2=c", Names(s.GetLast(1)));
            Assert.Equal("B", s.GetObject(1).Name);
            Assert.Equal(2, s.Count);
            // The current identifier is 2, the last id given out.
            Assert.Equal(2, s.GetCurrentIdentifier());
        }

        [Theory]
        [MemberData(nameof(Kinds))]
        public void MissingIdThrowsObjectNotFound(string kind)
        {
            var s = Open(kind);
            s.Save(new Item { Name = "a" });
            s.Remove(0);
            Assert.Throws<ObjectNotFoundException>(() => s.GetObject(0));
            Assert.Throws<ObjectNotFoundException>(() => s.Remove(0));
            // An id that was never used throws as well as a removed one.
            Assert.Throws<ObjectNotFoundException>(() => s.GetObject(5));
        }

        [Theory]
        [MemberData(nameof(Kinds))]
        public void IdentifiersAreNotReusedAndClearResets(string kind)
        {
            var s = Open(kind);
            s.Save(new Item { Name = "a" });
            s.Save(new Item { Name = "b" });
            s.Save(new Item { Name = "c" });
            // Ids 2 and 0 are removed, which leaves only id 1.
            s.Remove(2);
            s.Remove(0);
            Assert.Equal(1, s.Count);
            // A new storage gives 3, not 2, so the highest id is remembered on the file even after
            // it is removed.
            Assert.Equal(3, Open(kind).Save(new Item { Name = "d" }));

            s = Open(kind);
            s.SaveOrUpdate(7, new Item { Name = "e" });
            // After an explicit id of 7 the next save gives 8, and the storage then holds ids 1,
            // 3, 7 and 8.
            Assert.Equal(8, s.Save(new Item { Name = "f" }));
            Assert.Equal(4, s.Count);

            // Clear resets the id counter as well, so after reopening ids start again at 0.
            s.Clear();
            s = Open(kind);
            Assert.Equal(0, s.Count);
            Assert.Equal(0, s.Save(new Item { Name = "g" }));
        }

        // As in Storage<T>, an object saved under a removed id is there again.
        [Fact]
        public void SqliteSaveOrUpdateBringsBackARemovedId()
        {
            using (var s = new SQLiteStorage<Item>(File, new XmlSerializer()))
            {
                s.Save(new Item { Name = "x" });
                s.Remove(0);
                // Saving into the removed id 0 makes it present again, so the count goes back to
                // 1.
                s.SaveOrUpdate(0, new Item { Name = "y" });
                Assert.Equal(1, s.Count);
                Assert.Equal("y", s.GetObject(0).Name);
            }
        }

        // A save that fails inside its transaction (an Item subtype the XmlSerializer does not know) leaves later saves working.
        [Fact]
        public void SqliteSavesAfterAFailedSave()
        {
            using (var s = new SQLiteStorage<Item>(File, new XmlSerializer()))
            {
                Assert.Throws<InvalidOperationException>(() => s.Save(new SpecialItem { Name = "x" }));
                // The failed save used up no id, so the next one still gets 0.
                Assert.Equal(0, s.Save(new Item { Name = "y" }));
            }
        }

        // A save that stopped after writing the temporary file is finished on load, one cut off while writing it is
        // dropped; a broken file fails the load.
        [Theory]
        [InlineData("Xml")]
        [InlineData("DataContract")]
        [InlineData("Binary")]
        public void FileSerializerPromotesTmpAndRejectsBrokenFile(string kind)
        {
            var s = Open(kind);
            s.Save(new Item { Name = "a" });
            // These bytes are the file holding only "a".
            var saved = System.IO.File.ReadAllBytes(File);
            s.Save(new Item { Name = "b" });
            // The current file is moved to .tmp and the older content is put back, as if a save
            // had stopped after writing the temporary file.
            System.IO.File.Move(File, File + ".tmp");
            System.IO.File.WriteAllBytes(File, saved);
            // Loading promotes the .tmp, so both items appear and no .tmp is left behind.
            Assert.Equal("0=a,1=b", Names(Open(kind).GetAll()));
            Assert.False(System.IO.File.Exists(File + ".tmp"));
            // A truncated .tmp, half of the bytes holding "a", is ignored, so the main file's "a"
            // and "b" stay.
            System.IO.File.WriteAllBytes(File + ".tmp", saved.Take(saved.Length / 2).ToArray());
            Assert.Equal("0=a,1=b", Names(Open(kind).GetAll()));

            System.IO.File.WriteAllText(File, "broken");
            // A main file that cannot be parsed makes the load in the constructor throw.
            Assert.Throws<ApplicationException>(() => Open(kind));
        }
    }
}
