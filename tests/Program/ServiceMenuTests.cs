/*
 * Tests that drive the running program's payment-card service menu through its properties and
 * operations, and judge the results by the terminal's request log, the session storage, the
 * revise-check files and the receipt file. Command is the shared path: it repeats a menu operation
 * until a new SRV request with the given sub-code appears, waits for the terminal's matching
 * response, and returns that request's ERN. CloseDay builds on Command for CheckResume and waits
 * for the revise-check file named from that ERN. ServiceMenuTests share one program through the
 * collection fixture, so check files and the receipt file carry over between its tests.
 * ReviseRuleTests use a program whose close of day is refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DaltaFen.Foundation.Common.Util;
using DaltaFen.ObveFen.Core;
using DaltaFen.ObveFen.Core.Storage;
using Xunit;

namespace DaltaFen.Tests.Program
{
    /// <summary>P7–P10: the service menu and its operations through the running program.</summary>
    [Collection("Permanent program")]
    public class ServiceMenuTests
    {
        /// <summary>
        /// One program per collection, shared by every test in the class, so a test must leave it
        /// working for the next one.
        /// </summary>
        private readonly PermanentProgram program;

        public ServiceMenuTests(PermanentProgram program)
        {
            this.program = program;
        }

        [Fact]
        public void MenuInfoPropertiesAndActivate()
        {
            var info = program.ServiceMenu.ServiceMenuInfo;
            Assert.Equal("Сервис приема платежных карт", info.Name);
            Assert.Equal(PrintingHelper.GetPrintableVersion(typeof(BrisaroMoneyCollector)), info.Version);
            Assert.True(program.ServiceMenu.ServiceAvailable);
            // Assert.Equal on sequences compares element by element, so both the set of property
            // names and their order are checked.
            Assert.Equal(new[] { "BrisaroDeviceSerialNumber", "ServiceCommandResult", "CurrendError", "ServiceCommand: ApplicationMenu", "ServiceCommand: CheckResume",
                                 "ServiceCommand: TestBankHost", "ServiceCommand: TestBrisaroDevice", "ServiceCommand: PrintReviseChecks" },
                         program.ServiceMenu.GetProperties().Select(p => p.Name));
            Assert.Equal("Terminal 10000001", program.MoneyCollector.GetProperty("BrisaroDeviceSerialNumber").Value);
            Assert.Equal("method", program.MoneyCollector.GetProperty("ServiceCommand: TestBankHost").Meta);

            // Clear comes before Activate, so the OnActivated expectation concerns this
            // activation.
            program.Clear();
            program.MoneyCollector.Activate();
            program.Expect("OnActivated");
        }

        /// <summary>
        /// Each operation is paired with the sub-code its SRV request carries, for example
        /// TestBankHost with 04.
        /// </summary>
        [Theory]
        [InlineData("ApplicationMenu", "0C")]
        [InlineData("TestBankHost", "04")]
        [InlineData("TestBrisaroDevice", "03")]
        public void ServiceCommandReachesTerminalAndShowsResult(string command, string sub)
        {
            Command(program, command, sub);
            // Command has already waited for the terminal's response, so the result property can
            // be read directly.
            Assert.Equal("Success", program.MoneyCollector.GetProperty("ServiceCommandResult").Value);
        }

        [Fact]
        public void CheckResumeClosesDayStoresDateAndWritesReviseCheck()
        {
            var start = DateTime.Now;
            var check = CloseDay(program);
            // The stored revise date may be at most one second earlier than the moment the test
            // began.
            Assert.True(new SessionManager(Path.Combine(program.RunDir, "sessionStorage.db")).GetLastReviseDate() >= start.AddSeconds(-1), "revise date");
            Assert.True(program.ServiceMenu.ServiceAvailable);
            Assert.True(File.Exists(check));
        }

        [Fact]
        public void PrintReviseChecksPrintsEachCheckAndDeletesIt()
        {
            // Two closes of day give two separate check files, both of which must be printed.
            var checks = new[] { CloseDay(program), CloseDay(program) };
            // The receipt length before printing, or 0 when nothing has been printed yet, so
            // growth can be measured.
            var printed = File.Exists(program.Bus.ReceiptFile) ? File.ReadAllText(program.Bus.ReceiptFile).Length : 0;
            program.ServiceMenu.InvokeOperation("ServiceCommand: PrintReviseChecks");
            ProgramFixture.WaitFor(() => !checks.Any(File.Exists), 60);
            // Printing must append to the receipt, not only delete the check files.
            Assert.True(File.ReadAllText(program.Bus.ReceiptFile).Length > printed);
        }

        [Fact]
        public void PrintErrorDuringReviseChecksEndsThePrintAndKeepsTheCheck()
        {
            var check = CloseDay(program);
            // The printer is replaced by one set to fail, so the print of the revise checks breaks
            // partway.
            program.ReplacePrinter(new Dictionary<string, string> { { "FISCAL_PRINTER_FAIL", "1" } });
            try
            {
                program.ServiceMenu.InvokeOperation("ServiceCommand: PrintReviseChecks");
                program.ExpectAll("AvailabilityChanged False", "Idle");
                // A check whose print failed is not deleted.
                Assert.True(File.Exists(check));
            }
            finally
            {
                // The finally block brings back a working printer even when an assertion fails,
                // because later tests use the same program.
                program.Clear();
                BusFixture.Stop(program.Bus.Printer);
                program.Bus.StartPrinter();
            }
            // Once the printer is back, the service becomes available again, and a new print takes
            // the kept check and deletes it.
            program.ExpectAll("AvailabilityChanged True", "Idle");
            program.ServiceMenu.InvokeOperation("ServiceCommand: PrintReviseChecks");
            ProgramFixture.WaitFor(() => !File.Exists(check), 60);
        }

        /// <summary>Runs CheckResume and gives the revise-check file named after the CloseDayShift's ERN.</summary>
        private static string CloseDay(ProgramFixture program)
        {
            // long.Parse drops leading zeros, so an ERN of "000123" gives Check_123.xml.
            var check = Path.Combine(program.RunDir, "Check_" + long.Parse(Command(program, "CheckResume", "02")) + ".xml");
            ProgramFixture.WaitFor(() => File.Exists(check), 30);
            return check;
        }

        /// <summary>
        /// Invokes a menu operation until its SRV request reaches the terminal (the program drops a command while another
        /// is in flight, e.g. the minute's pin-pad test), waits until the reply is taken and gives the request's ERN.
        /// </summary>
        public static string Command(ProgramFixture program, string operation, string sub)
        {
            // Requests are counted before invoking, so that only a line added after this point
            // counts as the answer.
            var before = Srv(program, sub).Length;
            var until = DateTime.Now.AddSeconds(90);
            while (Srv(program, sub).Length == before)
            {
                // After 90 seconds without a new request the test fails with the sub-code in its
                // message.
                Assert.True(DateTime.Now < until, "no SRV " + sub);
                program.ServiceMenu.InvokeOperation("ServiceCommand: " + operation);
                // Polls for at most 10 × 500 ms = 5 s before invoking the operation again.
                for (var i = 0; i < 10 && Srv(program, sub).Length == before; i++)
                    Thread.Sleep(500);
            }
            // Index before is the first line added since the count, and the word "ern=42" in it
            // yields "42".
            var ern = Srv(program, sub)[before].Split(' ').First(w => w.StartsWith("ern=")).Substring(4);
            ProgramFixture.WaitFor(() => File.ReadAllLines(program.TerminalLog).Any(l => l.StartsWith("RSP SRV ern=" + ern)), 30);
            Thread.Sleep(2500);
            return ern;
        }

        public static string[] Srv(ProgramFixture program, string sub)
        {
            // The spaces around the sub-code stop sub=0 from matching sub=02, and require a word
            // to follow.
            return program.TerminalRequests("SRV").Where(l => l.Contains(" sub=" + sub + " ")).ToArray();
        }
    }

    /// <summary>P9 rules: sessions left Requested are voided before the close of day; a refused close of day is retried.</summary>
    [Collection("Failing close-day program")]
    public class ReviseRuleTests
    {
        /// <summary>
        /// A program set up so that its close of day is refused.
        /// </summary>
        private readonly FailingCloseDayProgram program;

        public ReviseRuleTests(FailingCloseDayProgram program)
        {
            this.program = program;
        }

        [Fact]
        public void CheckResumeVoidsRequestedSessionFirstAndRetriesRefusedCloseDay()
        {
            ServiceMenuTests.Command(program, "CheckResume", "02");
            // A second close-day request with sub 02 appears only if the refused one is retried.
            ProgramFixture.WaitFor(() => ServiceMenuTests.Srv(program, "02").Length >= 2, 60);
            var requests = File.ReadAllLines(program.TerminalLog).Where(l => l.StartsWith("REQ ")).ToList();
            var voi = requests.FindIndex(l => l.StartsWith("REQ VOI"));
            // FindIndex gives -1 when nothing matches, so this demands that a VOI request exists
            // and comes before the first close-day request.
            Assert.InRange(voi, 0, requests.FindIndex(l => l.Contains(" sub=02 ")));
            // The requested session is voided once, not again before each retry.
            Assert.Single(requests, l => l.StartsWith("REQ VOI"));
            // After the retries the menu reports UnexpectedResponse.
            ProgramFixture.WaitFor(() => program.MoneyCollector.GetProperty("ServiceCommandResult").Value == "UnexpectedResponse", 30);
            // A refused close of day writes no revise-check file.
            Assert.Empty(Directory.GetFiles(program.RunDir, "Check*"));
        }
    }
}
