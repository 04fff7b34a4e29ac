/*
 * Runs whole payments against a running program, driving it through its bus proxies. Each test
 * checks the event lines that ProgramFixture records and the requests the terminal stub writes to
 * its log. Pay holds helpers used by all three test classes: building money, waiting for several
 * events, restarting the printer, and running a fixed-sum payment to its receipt. Each class is
 * bound to a collection fixture whose program runs with different connection settings. Tests in a
 * class share one running program, so each begins with Clear and leaves the machine back in Idle.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DaltaFen.Foundation.Common;
using DaltaFen.ObveFen.Core.Storage;
using Xunit;

namespace DaltaFen.Tests.Program
{
    internal static class Pay
    {
        /// <summary>
        /// The amount is passed as given: Rub(15000) reappears as amount=15000 in terminal requests
        /// and as the 15000 in OnCommitDeposit.
        /// </summary>
        public static Money Rub(long kopecks)
        {
            return new Money(643, kopecks);
        }

        /// <summary>Waits for every prefix, in any order.</summary>
        public static void ExpectAll(this ProgramFixture p, params string[] prefixes)
        {
            // Each Expect takes its own match and parks the others in pending. A later prefix can
            // therefore be found among the lines parked earlier.
            foreach (var prefix in prefixes)
                p.Expect(prefix, 60);
        }

        /// <summary>Stops the fiscal printer and starts it again with env, waiting until the program has followed both.</summary>
        public static void ReplacePrinter(this ProgramFixture p, IDictionary<string, string> env = null)
        {
            // Clear first, so a stale AvailabilityChanged line cannot satisfy the waits below.
            p.Clear();
            BusFixture.Stop(p.Bus.Printer);
            p.Expect("AvailabilityChanged False", 60);
            p.Bus.StartPrinter(env);
            p.ExpectAll("AvailabilityChanged True", "Idle");
        }

        /// <summary>BeginDeposit with a fixed sum; returns the session id once the receipt is printed and the machine is Idle.</summary>
        public static string FixedPayment(this ProgramFixture p, long sum, bool adjustable)
        {
            // Clear first, so only this payment's events are matched.
            p.Clear();
            var receipts = Receipts(p);
            // Minimum and maximum are equal, so the program skips the sum prompt and goes straight
            // to asking for a card.
            p.MoneyCollector.BeginDeposit(Rub(sum), Rub(sum));
            // The line is "OnDepositStarted Brisaro <id>", so the third field is the session id.
            var id = p.Expect("OnDepositStarted Brisaro ").Split(' ')[2];
            p.Expect("ShowTerminalInfoMessage Insert card");
            // bool prints as True or False. For example, sum 15000, not adjustable, session 3
            // gives "OnCommitDeposit Card 15000 False 3".
            Assert.Equal("OnCommitDeposit Card " + sum + " " + adjustable + " " + id, p.Expect("OnCommitDeposit", 60));
            p.Expect("Idle");
            // The receipt file only grows, so a longer file means a receipt was printed.
            Assert.True(Receipts(p) > receipts);
            return id;
        }

        private static long Receipts(ProgramFixture p)
        {
            // A missing file counts as 0, so the first receipt still counts as growth.
            return File.Exists(p.Bus.ReceiptFile) ? new FileInfo(p.Bus.ReceiptFile).Length : 0;
        }

        public static string Tag(string line, string name)
        {
            // The leading space keeps "conn" from matching inside a longer key. For "REQ AUH
            // amount=15000 conn=2", Tag(line, "conn") gives "2". A missing tag gives "".
            return Regex.Match(line, " " + name + "=(\\S+)").Groups[1].Value;
        }
    }

    [Collection("Permanent program")]
    public class PaymentTests
    {
        private readonly PermanentProgram p;

        public PaymentTests(PermanentProgram program)
        {
            p = program;
        }

        [Fact]
        public void FixedSumPaysByPurAndPrints()
        {
            p.FixedPayment(15000, false);
            // Only the latest PUR request belongs to this payment.
            Assert.Contains("amount=15000", p.TerminalRequests("PUR").Last());
        }

        [Fact]
        public void AuthorizeSalesChecksTheRangeThenPays()
        {
            p.Clear();
            // Minimum 1000 and maximum 2000 differ, so the program asks for the sum.
            p.MoneyCollector.BeginDeposit(Pay.Rub(1000), Pay.Rub(2000));
            p.Expect("ShowEnterPaymentSum");
            p.CardAcceptor.AuthorizeSales(Pay.Rub(500));
            // 500 is below the minimum and gives error 1. Both events are awaited, in either
            // order.
            p.ExpectAll("OnAuthorizeError 1", "OnError 1");
            p.CardAcceptor.AuthorizeSales(Pay.Rub(2500));
            // 2500 is above the maximum and gives error 2.
            p.ExpectAll("OnAuthorizeError 2", "OnError 2");
            p.CardAcceptor.AuthorizeSales(Pay.Rub(1500));
            Assert.StartsWith("OnCommitDeposit Card 1500 False", p.Expect("OnCommitDeposit", 60));
            p.Expect("Idle");
            // The trailing space stops amount=15000 from an earlier payment matching amount=1500.
            Assert.Contains("amount=1500 ", p.TerminalRequests("PUR").Last());
        }

        [Fact]
        public void PresenterAsksAgainOnAWrongSumThenPays()
        {
            p.Clear();
            p.MoneyCollector.BeginDeposit(Pay.Rub(1000), Pay.Rub(2000));
            p.Expect("ShowEnterPaymentSum");
            // 5000 is outside the range. After the info message, Cancel returns to the sum prompt
            // rather than cancelling the deposit.
            p.Presenter.Proceed(Pay.Rub(5000));
            p.Expect("ShowInfoMessage");
            p.Presenter.Cancel();
            p.Expect("ShowEnterPaymentSum");
            p.Presenter.Proceed(Pay.Rub(1200));
            Assert.StartsWith("OnCommitDeposit Card 1200", p.Expect("OnCommitDeposit", 60));
            p.Expect("Idle");
        }

        [Fact]
        public void CancelBeforeTheRequestByCallerOrPresenter()
        {
            // The PUR count is taken before any cancel. If it is unchanged at the end, neither
            // cancel sent a request to the terminal.
            var requests = p.TerminalRequests("PUR").Length;
            p.Clear();
            p.MoneyCollector.BeginDeposit(Pay.Rub(1000), Pay.Rub(2000));
            p.Expect("ShowEnterPaymentSum");
            p.Presenter.Cancel();
            p.ExpectAll("OnCancelDeposit", "Idle");
            p.MoneyCollector.BeginDeposit(Pay.Rub(1000), Pay.Rub(2000));
            p.Expect("ShowEnterPaymentSum");
            // This time the caller cancels instead of the presenter. Both lead to OnCancelDeposit
            // and Idle.
            p.MoneyCollector.CancelDeposit();
            p.ExpectAll("OnCancelDeposit", "Idle");
            Assert.Equal(requests, p.TerminalRequests("PUR").Length);
        }

        [Fact]
        public void DepositQueriesAndSessionCalls()
        {
            p.Clear();
            p.MoneyCollector.BeginDeposit(Pay.Rub(1000), Pay.Rub(2000));
            var id = int.Parse(p.Expect("OnDepositStarted").Split(' ')[2]);
            p.Expect("ShowEnterPaymentSum");
            // The current deposit reports the same session id that OnDepositStarted gave.
            Assert.Equal(id, p.MoneyCollector.GetCurrentDeposit().sessionId.sessionId);
            p.MoneyCollector.RequestDeposit();
            p.Expect("OnRequestDeposit");
            p.MoneyCollector.ResumeDeposit();
            p.MoneyCollector.CommitDeposit();
            // EndDeposit is expected to deactivate the presenter. CancelDeposit then returns the
            // machine to Idle.
            p.MoneyCollector.EndDeposit();
            p.Expect("OnDeactivated");
            p.MoneyCollector.CancelDeposit();
            p.ExpectAll("OnCancelDeposit", "Idle");
        }

        [Fact]
        public void AdjustIsRefusedByDefaultSettings()
        {
            p.Clear();
            // Session 1 is an arbitrary id. PermanentProgram passes no adjust settings, and the
            // result expected is error 7.
            p.MoneyCollector.AdjustDeposit(new SessionId("Brisaro", 1), Pay.Rub(100));
            p.Expect("OnError 7");
        }

        [Fact]
        public void AvailabilityFollowsThePrinter()
        {
            p.ReplacePrinter();
            Assert.True(p.ServiceMenu.ServiceAvailable);
        }

        [Fact]
        public void PrintErrorDuringAPaymentDisablesTheService()
        {
            // The printer stub is started with FISCAL_PRINTER_FAIL set.
            p.ReplacePrinter(new Dictionary<string, string> { { "FISCAL_PRINTER_FAIL", "1" } });
            try
            {
                p.MoneyCollector.BeginDeposit(Pay.Rub(100), Pay.Rub(100));
                // The deposit still commits. Only afterwards does the service become unavailable.
                p.Expect("OnCommitDeposit", 60);
                p.Expect("AvailabilityChanged False", 60);
                Assert.False(p.ServiceMenu.ServiceAvailable);
            }
            finally
            {
                // It runs even if an assertion fails, so later tests keep a working printer. The
                // events are cleared first, so the wait below sees only the fresh ones.
                p.Clear();
                BusFixture.Stop(p.Bus.Printer);
                p.Bus.StartPrinter();
            }
            p.ExpectAll("AvailabilityChanged True", "Idle");
        }
    }

    [Collection("Transactional program")]
    public class TransactionalPaymentTests
    {
        private readonly TransactionalProgram p;

        public TransactionalPaymentTests(TransactionalProgram program)
        {
            p = program;
        }

        [Fact]
        public void AuhPaymentOnItsOwnSocketThenAdjust()
        {
            // Adjustable is True because this fixture pays by AUH.
            var id = p.FixedPayment(15000, true);
            var auh = p.TerminalRequests("AUH").Last();
            Assert.Contains("amount=15000", auh);
            // A different conn tag on the last SRV request and on the AUH request shows that each
            // request used its own connection.
            Assert.NotEqual(Pay.Tag(p.TerminalRequests("SRV").Last(), "conn"), Pay.Tag(auh, "conn"));
            // The auth value comes from the terminal's reply to the AUH request, not from the
            // request.
            var auth = Pay.Tag(File.ReadAllLines(p.TerminalLog).Last(l => l.StartsWith("RSP AUH")), "auth");

            p.Clear();
            var session = new SessionId("Brisaro", int.Parse(id));
            p.MoneyCollector.AdjustDeposit(session, Pay.Rub(10000));
            p.ExpectAll("OnAdjustmentDeposit", "Idle");
            var cmp = p.TerminalRequests("CMP").Last();
            Assert.Contains("amount=10000", cmp);
            // The adjustment must carry the same auth as the original payment.
            Assert.Equal(auth, Pay.Tag(cmp, "auth"));

            // A second adjustment of the same session, to 9000, is refused with error 5. An
            // unknown session 9999 gets error 4.
            p.MoneyCollector.AdjustDeposit(session, Pay.Rub(9000));
            p.Expect("OnError 5");
            p.MoneyCollector.AdjustDeposit(new SessionId("Brisaro", 9999), Pay.Rub(9000));
            p.Expect("OnError 4");
        }

        [Fact]
        public void CancelWhileWaitingVoidsThatTransaction()
        {
            p.Clear();
            p.MoneyCollector.BeginDeposit(Pay.Rub(7000), Pay.Rub(7000));
            // The fixture's terminal answers only after 6 s, so this cancel arrives while the AUH
            // request is still pending.
            p.Expect("ShowTerminalInfoMessage");
            p.MoneyCollector.CancelDeposit();
            p.ExpectAll("OnCancelDeposit", "Idle");
            // The VOI request must name the same ern as the AUH it cancels.
            Assert.Equal(Pay.Tag(p.TerminalRequests("AUH").Last(), "ern"), Pay.Tag(p.TerminalRequests("VOI").Last(), "ern"));
        }
    }

    [Collection("Authorize program")]
    public class AuthorizePaymentTests
    {
        private readonly AuthorizeProgram p;

        public AuthorizePaymentTests(AuthorizeProgram program)
        {
            p = program;
        }

        [Fact]
        public void AutPaymentOnTheOpenSocketThenAdjust()
        {
            var id = int.Parse(p.FixedPayment(12000, true));
            // This fixture pays by AUT.
            Assert.Contains("amount=12000", p.TerminalRequests("AUT").Last());
            var aut = File.ReadAllLines(p.TerminalLog).Last(l => l.StartsWith("RSP AUT"));

            p.Clear();
            p.MoneyCollector.AdjustDeposit(new SessionId("Brisaro", id), Pay.Rub(8000));
            p.ExpectAll("OnAdjustmentDeposit", "Idle");
            var cmp = p.TerminalRequests("CMP").Last();
            Assert.Contains("amount=8000", cmp);
            Assert.Equal(Pay.Tag(aut, "auth"), Pay.Tag(cmp, "auth"));
            // The same conn tag on AUT and CMP shows that both went over the one open socket.
            Assert.Equal(Pay.Tag(aut, "conn"), Pay.Tag(cmp, "conn"));
        }

        [Fact]
        public void AdjustOfAnEarlierSessionMarksThatSession()
        {
            // Two payments are made, and only the earlier one is adjusted.
            var earlier = int.Parse(p.FixedPayment(5000, true));
            var last = int.Parse(p.FixedPayment(6000, true));
            p.Clear();
            p.MoneyCollector.AdjustDeposit(new SessionId("Brisaro", earlier), Pay.Rub(4000));
            p.ExpectAll("OnAdjustmentDeposit", "Idle");
            // The test reads the session store from the run folder, which is the program's working
            // directory.
            var store = new SessionManager(Path.Combine(p.RunDir, "sessionStorage.db"));
            Assert.Equal(SessionState.Calculated, store.GetSession(earlier).SessionState);
            // The adjusted session becomes Calculated, and the later one stays Accepted.
            Assert.Equal(SessionState.Accepted, store.GetSession(last).SessionState);
        }
    }
}
