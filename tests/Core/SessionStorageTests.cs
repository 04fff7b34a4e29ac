/*
 * Checks two stores kept in temp files, and each test deletes its file at the end. SessionManager
 * must give back the same sessions, states and transaction data when a second manager opens the
 * same file. SQLiteStorage must number items from 0 and never reuse an identifier after removal.
 */
using System.IO;
using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.Common.Storage.SQL;
using DaltaFen.ObveFen.Core;
using DaltaFen.ObveFen.Core.Storage;
using Xunit;

namespace DaltaFen.Tests.Core
{
    public class SessionStorageTests
    {
        [Fact]
        public void SessionManagerKeepsSessionsAndStatesAcrossReopen()
        {
            var file = Path.GetTempFileName();
            var manager = new SessionManager(file);
            var paid = manager.OpenSession();
            // No session id is passed, so the info must attach to the session opened just before.
            // It is stored as Success but read back with Result Accepted.
            manager.AddTransactionInfo(new TransactionInfo { Result = TransactionResult.Success, AutorizationId = "A1B2C3", AcceptedSum = new Money(Money.CurrencyCodes.RUR, 15000) });
            manager.UpdateSessionState(paid, SessionState.Accepted);
            var pending = manager.OpenSession();
            manager.UpdateSessionState(pending, SessionState.Requested);

            // A second manager opens the same file while the first is not disposed, and it must
            // see what the first wrote.
            var reopened = new SessionManager(file);
            var session = reopened.GetSession(paid);
            Assert.Equal(SessionState.Accepted, session.SessionState);
            Assert.Equal(TransactionResult.Accepted, session.Info.Result);
            Assert.Equal("A1B2C3", session.Info.AutorizationId);
            Assert.Equal(new Money(Money.CurrencyCodes.RUR, 15000), session.Info.AcceptedSum);
            // The Requested session is the next one to handle, and numbering continues from the
            // file, so the new session is pending + 1.
            Assert.Equal(pending, reopened.GetNextRequestedSession().Id);
            Assert.Equal(pending + 1, reopened.OpenSession());
            File.Delete(file);
        }

        [Fact]
        public void SqliteStorageNumbersFromZeroAndPastRemovedItems()
        {
            var file = Path.GetTempFileName();
            var storage = new SQLiteStorage<string>(file, new XmlSerializer());
            // Worked case: an empty store gives -1 and the first Save gives 0. After 0 is removed
            // the count is 0, yet the next Save gives 1.
            Assert.Equal(-1, storage.GetCurrentIdentifier());
            Assert.Equal(0, storage.Save("a"));
            storage.Remove(0);
            Assert.Equal(0, storage.Count);
            Assert.Equal(1, storage.Save("b"));
            Assert.Equal("b", storage.GetObject(1));
            storage.Dispose();
            File.Delete(file);
        }
    }
}
