/*
 * Drives the card terminal protocol without a device. CardAcceptorController talks to an in-memory
 * connection that records each frame sent and returns bytes queued beforehand, while MessageFrame
 * parses and checks frames directly. Request tests compare the sent bytes with protocol dumps or
 * parse them back. Reply tests queue a reply built from the last request and then call
 * InitializeConnection, so the listener finds the bytes already waiting. Further tests cover
 * result-code mapping, the marker, length and tag forms the parser accepts or refuses, and the
 * conversion of a PDS receipt into line and column markup.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using DaltaFen.Foundation.Common;
using DaltaFen.ObveFen.Core;
using DaltaFen.ObveFen.Core.CardAcceptor;
using DaltaFen.ObveFen.Core.Controller;
using DaltaFen.ObveFen.Core.Protocol;
using DaltaFen.ObveFen.Core.Protocol.Constants;
using DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands;
using DaltaFen.ObveFen.Core.Protocol.Tags;
using Xunit;

namespace DaltaFen.Tests.Core
{
    public class TerminalProtocolTests
    {
        // the protocol's sample PUR reply for ERN 1767225600, ECR 1, 150.00
        const string PurReply = "00 3B 97 F2 81 03 50 55 52 83 0A 31 37 36 37 32 32 35 36 30 30 82 01 31 9B 02 30 30 84 05 31 35 30 30 30 "
            + "8B 06 30 30 30 31 32 33 8C 06 41 31 42 32 43 33 9D 08 31 30 30 30 30 30 30 31";

        /// <summary>
        /// In this connection double, Send only records, Read hands out queued bytes, and
        /// IsDataAvailable is true while any bytes remain.
        /// </summary>
        class CapturingConnection : IServerConnection
        {
            public readonly List<byte[]> Sent = new List<byte[]>();
            public readonly Queue<byte> Replies = new Queue<byte>(); // filled before the listener starts
            public void Connect() { }
            public void Send(byte[] data) { Sent.Add(data); }
            /// <summary>
            /// Dequeue throws InvalidOperationException if fewer than count bytes are queued, so a
            /// reply must be queued whole.
            /// </summary>
            public byte[] Read(int count) { return Enumerable.Range(0, count).Select(i => Replies.Dequeue()).ToArray(); }
            public bool IsDataAvailable() { return Replies.Count > 0; }
            public bool IsConnected() { return true; }
            public void Dispose() { }
        }

        static byte[] Bytes(string hex)
        {
            // The input must be hex byte pairs separated by single spaces.
            return hex.Split(' ').Select(b => Convert.ToByte(b, 16)).ToArray();
        }

        static string Hex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", " ");
        }

        /// <summary>
        /// Builds a controller around a fresh connection and lets send issue one request; Single
        /// fails unless exactly one frame went out. The argument 1 matches the ECR number that
        /// Answer puts into replies.
        /// </summary>
        static byte[] Request(Action<CardAcceptorController> send)
        {
            var connection = new CapturingConnection();
            send(new CardAcceptorController(connection, 1));
            return connection.Sent.Single();
        }

        // queues the terminal's reply to the last request: same ERN, ECR 1, result 00, plus the given tags
        static void Answer(CapturingConnection connection, string messageId, params Tag[] tags)
        {
            var frame = new MessageFrame(TtkNumber.Ttk2);
            frame.AddTag(new Tag(TagNumber.OutMessageId, Encoding.ASCII.GetBytes(messageId)));
            // The request's ERN value sits at bytes 11 to 20. Ahead of it come 2 length bytes, the
            // marker and TTK, tag 01 with its length and a three-letter message id, and tag 03
            // with length 0A, which makes 11 bytes. This offset therefore holds only for
            // three-letter message ids.
            frame.AddTag(new Tag(TagNumber.OutERN, connection.Sent.Last().Skip(11).Take(10).ToArray()));
            frame.AddTag(new Tag(TagNumber.OutECRNumber, Encoding.ASCII.GetBytes("1")));
            frame.AddTag(new Tag(TagNumber.ResponseCode, Encoding.ASCII.GetBytes("00")));
            tags.ToList().ForEach(frame.AddTag);
            var bytes = frame.ToBytes();
            // ToBytes writes the request marker 96 at offset 2, as the dumps show; writing 97
            // there turns the frame into a reply.
            bytes[2] = 0x97;
            bytes.ToList().ForEach(connection.Replies.Enqueue);
        }

        [Fact]
        public void PinPadTestReplyGivesTheTerminalIdAsDeviceId()
        {
            var connection = new CapturingConnection();
            var controller = new CardAcceptorController(connection, 1);
            var received = new ManualResetEvent(false);
            controller.OnTerminalNumberReceived += n => received.Set();
            // The request is sent and its answer queued before InitializeConnection, so the
            // listener reads the reply at once. The event handler then finds DeviceId set to
            // "Terminal " followed by the id.
            controller.GetTernminalNumber();
            Answer(connection, "SRV", new Tag(TagNumber.TerminalId, Encoding.ASCII.GetBytes("10000001")));
            controller.InitializeConnection();

            Assert.True(received.WaitOne(5000));
            Assert.Equal("Terminal 10000001", controller.DeviceId);
            controller.Dispose();
        }

        [Fact]
        public void BalanceReplyReachesOnBalanse()
        {
            var connection = new CapturingConnection();
            var controller = new CardAcceptorController(connection, 1);
            var balances = new BlockingCollection<TransactionInfo>();
            controller.OnBalanse += balances.Add;
            controller.SendBalanceRequest();
            // A BAL reply with result 00 comes through OnBalanse as Accepted.
            Answer(connection, "BAL");
            controller.InitializeConnection();

            TransactionInfo info;
            Assert.True(balances.TryTake(out info, 5000));
            Assert.Equal(TransactionResult.Accepted, info.Result);
            controller.Dispose();
        }

        [Fact]
        public void ErrorAfterAnUnansweredDeviceIdRequestReachesOnError()
        {
            var connection = new CapturingConnection();
            var controller = new CardAcceptorController(connection, 1);
            var errors = new BlockingCollection<TransactionInfo>();
            controller.OnError += errors.Add;
            controller.GetDeviceId(); // the terminal stays silent for the 2 s
            // The sample PUR reply carries neither the message id nor the ERN of the request just
            // sent, and the controller reports it through OnError as UnexpectedResponse.
            Bytes(PurReply).ToList().ForEach(connection.Replies.Enqueue); // a reply for another operation
            controller.InitializeConnection();

            TransactionInfo info;
            Assert.True(errors.TryTake(out info, 5000));
            Assert.Equal(TransactionResult.UnexpectedResponse, info.Result);
            controller.Dispose();
        }

        [Fact]
        public void RefundCarriesTheInvoiceNumber()
        {
            var connection = new CapturingConnection();
            var controller = new TransactionableCardAcceptorController(connection, 1);
            controller.SendReturnMoneyMessage(new TransactionInfo { InvoiceNumber = "123" }, new Money(Money.CurrencyCodes.RUR, 15000));
            // Dispose comes before Sent is read. Only the sent frame is checked, and no reply is
            // queued.
            controller.Dispose();

            var sent = connection.Sent.Single();
            sent[2] = 0x97; // read the request back as a reply frame
            var factory = new TagFactory();
            Assert.Equal("123", MessageFrame.Parse(sent, factory).GetStringTagParameter(factory, TagNumber.InvoiceNumber));
        }

        [Theory]
        [InlineData("PUR", "00 26 96 F2 01 03 50 55 52 03 0A {0} 02 01 31 1C 02 72 75 04 05 31 35 30 30 30 1B 03 36 34 33")]
        [InlineData("SRV", "00 19 96 F2 01 03 53 52 56 03 0A {0} 02 01 31 1A 01 03")]
        public void PurchaseAndSrvRequestsMatchTheProtocolDumps(string messageId, string dump)
        {
            var sent = Request(c =>
            {
                if (messageId == "PUR") c.SendPurchaseMessage(new Money(Money.CurrencyCodes.RUR, 15000));
                else c.SendSrvFunction(SrvSubfunction.PinPadTest);
            });

            // The ERN is the send time in Unix seconds, so it is cut from the sent bytes and
            // placed into {0} of the dump. The 5 s window allows for the time between the send and
            // the computation of now, which happens after it.
            var ern = sent.Skip(11).Take(10).ToArray();
            var now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            Assert.InRange(long.Parse(Encoding.ASCII.GetString(ern)), now - 5, now);
            // Worked lengths: the PUR dump declares 0x26 = 38 bytes after the length field, and
            // the SRV dump declares 0x19 = 25.
            Assert.Equal(string.Format(dump, Hex(ern)), Hex(sent));
        }

        [Theory]
        [InlineData("CMP", "01 03 02 1C 04 1B 18 0C 0B")]
        [InlineData("VOI", "01 03 02 1C 0C 0B")]
        public void AdjustmentAndCancelCarryTheStoredAuthorisation(string messageId, string tags)
        {
            var info = new TransactionInfo { AutorizationId = "A1B2C3", InvoiceNumber = "123", RRN = "123456789012" };
            var sent = Request(c =>
            {
                if (messageId == "CMP") c.SendAdjastmentMessage(info, new Money(Money.CurrencyCodes.RUR, 12000));
                else c.CancelPurchase(info);
            });

            sent[2] = 0x97; // read the request back as a reply frame
            var factory = new TagFactory();
            var frame = MessageFrame.Parse(sent, factory);
            // Tag numbers are listed in send order. The VOI list is the CMP list without 04, 1B
            // and 18.
            Assert.Equal(tags, string.Join(" ", frame.GetTagList().Select(t => ((int)t.GetTagNumber()).ToString("X2"))));
            Assert.Equal(messageId, frame.GetStringTagParameter(factory, TagNumber.MessageId));
            Assert.Equal("A1B2C3", frame.GetStringTagParameter(factory, TagNumber.AuthorizationId));
            Assert.Equal("123", frame.GetStringTagParameter(factory, TagNumber.InvoiceNumber));
        }

        [Fact]
        public void ReplyGivesResultSumInvoiceAndAuthorisation()
        {
            // The leading 00 3B is 59, the count of bytes after the two length bytes, from the 97
            // F2 marker to the end.
            var frame = MessageFrame.Parse(Bytes(PurReply), new TagFactory());
            // Both checks pass silently for the sample's own ERN and ECR; a mismatch throws, as
            // the next test shows.
            frame.CheckErn(1767225600);
            frame.CheckEcrNumber(1);

            var info = frame.GetTransactionInfo(new TagFactory());
            // GetTransactionInfo reports code 00 as Success, whereas CheckResponseCode maps 00 to
            // Accepted.
            Assert.Equal(TransactionResult.Success, info.Result);
            Assert.Equal("PUR", info.MessageId);
            Assert.Equal(new Money(Money.CurrencyCodes.RUR, 15000), info.AcceptedSum);
            Assert.Equal("123", info.InvoiceNumber);
            Assert.Equal("A1B2C3", info.AutorizationId);
            Assert.Equal("10000001", info.TerminalId);
            // TransactionId is the reply's ERN as a number.
            Assert.Equal(1767225600, info.TransactionId);
        }

        [Theory]
        [InlineData(1767225601, 1)]
        [InlineData(1767225600, 2)]
        public void ReplyForAnotherErnOrEcrIsRefused(long ern, long ecr)
        {
            var frame = MessageFrame.Parse(Bytes(PurReply), new TagFactory());
            // Each case breaks one check. ERN + 1 fails CheckErn, while the right ERN with ECR 2
            // passes CheckErn and fails CheckEcrNumber. The exception type is compared by name
            // only.
            var e = Assert.ThrowsAny<Exception>(() => { frame.CheckErn(ern); frame.CheckEcrNumber(ecr); });
            Assert.Equal("UnexpectedResponseException", e.GetType().Name);
        }

        [Theory]
        [InlineData(TagNumber.ResponseCode, "00", TransactionResult.Accepted)]
        [InlineData(TagNumber.ResponseCode, "TO", TransactionResult.Rejected)]
        [InlineData(TagNumber.ResponseCode, "TT", TransactionResult.Timeout)]
        [InlineData(TagNumber.ResponseCode, "B4", TransactionResult.UnexpectedResponse)]
        [InlineData(TagNumber.Approve, "Y", TransactionResult.Accepted)]
        [InlineData(TagNumber.Approve, "N", TransactionResult.Rejected)]
        public void ResultComesFromApproveElseResponseCode(TagNumber tag, string value, TransactionResult expected)
        {
            // Each case holds a single tag, so the values are mapped one at a time. A response
            // code of 00 gives Accepted, TO gives Rejected, TT gives Timeout, and an unlisted code
            // such as B4 gives UnexpectedResponse. Approve Y gives Accepted and Approve N gives
            // Rejected.
            var frame = new MessageFrame(TtkNumber.Ttk2);
            frame.AddTag(new Tag(tag, Encoding.ASCII.GetBytes(value)));
            Assert.Equal(expected, frame.CheckResponseCode(new TagFactory()));
        }

        [Fact]
        public void ReplyWithoutResultOrWithFormatErrorIsInvalid()
        {
            var frame = new MessageFrame(TtkNumber.Ttk2);
            // With no result tag, CheckResponseCode throws InvalidResponseException. With response
            // code FE, CheckSingleResponseCode throws the same type.
            Assert.Equal("InvalidResponseException", Assert.ThrowsAny<Exception>(() => frame.CheckResponseCode(new TagFactory())).GetType().Name);
            frame.AddTag(new Tag(TagNumber.ResponseCode, Encoding.ASCII.GetBytes("FE")));
            Assert.Equal("InvalidResponseException", Assert.ThrowsAny<Exception>(() => frame.CheckSingleResponseCode()).GetType().Name);
        }

        [Theory]
        [InlineData("00 05 97 F2 81 01 41", TtkNumber.Ttk2)]
        [InlineData("00 05 97 F3 81 01 41", TtkNumber.Ttk3)]
        [InlineData("00 03 81 01 41", TtkNumber.Ttk1)]
        [InlineData("00 06 97 F2 81 81 01 41", TtkNumber.Ttk2)]
        [InlineData("00 07 97 F2 81 82 00 01 41", TtkNumber.Ttk2)]
        [InlineData("00 0B 97 F2 00 00 1F 71 01 42 81 01 41", TtkNumber.Ttk2)]
        public void ParsesMarkerLengthFormsAndTwoByteTags(string hex, TtkNumber ttk)
        {
            // Every case carries message id A under tag 81. Without a 96 or 97 marker the frame is
            // Ttk1. The length 01 may also come as 81 01, with one byte after it, or as 82 00 01,
            // with two. The pair 00 00 is an empty zero tag and is skipped, and 1F 71 is read as
            // one two-byte tag. CurrentTtk is static and is checked right after Parse.
            var frame = MessageFrame.Parse(Bytes(hex), new TagFactory());
            Assert.Equal(ttk, MessageFrame.CurrentTtk);
            Assert.Equal("A", frame.GetMessageId());
        }

        [Theory]
        [InlineData("00 05 97 F1 81 01 41", "ApplicationException")]
        [InlineData("00 06 97 F2 81 01 41", "ArgumentException")]
        [InlineData("00 05 97 F2 81 80 41", "ArgumentException")]
        [InlineData("00 05 97 F2 88 01 41", "ApplicationException")]
        public void RefusesUnknownMarkerWrongLengthAndUnknownTag(string hex, string exception)
        {
            // F1 is not a known TTK, and 00 06 declares one byte more than follows. 80 is a length
            // byte with no length bytes after it, and 88 is a tag that TagFactory does not know.
            var e = Assert.ThrowsAny<Exception>(() => MessageFrame.Parse(Bytes(hex), new TagFactory()));
            Assert.Equal(exception, e.GetType().Name);
        }

        [Fact]
        public void PdsReceiptBecomesCheckLines()
        {
            var cp1251 = Encoding.GetEncoding(1251);
            // The header is PDS, 02 and 02. Each command follows as its code, the length low byte,
            // a high byte of 0, and then its data.
            var pds = new List<byte>(Encoding.ASCII.GetBytes("PDS\u000202"));
            Action<byte, byte[]> command = (code, data) => { pds.Add(code); pds.Add((byte)data.Length); pds.Add(0); pds.AddRange(data); };
            command(0x1A, Encoding.ASCII.GetBytes("FontBig"));
            command(0x12, new byte[0]);
            command(0x0D, cp1251.GetBytes("ИТОГО\n"));
            command(0x0C, new byte[0]);
            command(0x11, new byte[0]);
            command(0x0D, cp1251.GetBytes("Сумма"));
            command(0x13, new byte[0]);
            command(0x0D, cp1251.GetBytes("150.00"));
            var frame = new MessageFrame(TtkNumber.Ttk2);
            frame.AddTag(new Tag(TagNumber.ReceiptPds, pds.ToArray()));

            Assert.Equal("<line fontSize=\"Big\"><column width=\"21\" alignment=\"center\">ИТОГО</column></line>\n<feed>2</feed>\n"
                + "<line fontSize=\"Big\"><column width=\"11\" alignment=\"left\">Сумма</column><column width=\"10\" alignment=\"right\">150.00</column></line>\n",
                frame.GetPdsReceipt(true));
        }

        static string Receipt(string commands) // "code:text|code:text", lengths low byte first
        {
            var pds = new List<byte>(Encoding.ASCII.GetBytes("PDS\u000202"));
            foreach (var command in commands.Split('|').Select(c => c.Split(':')))
            {
                // Data is encoded in code page 1251, and its length must stay under 256, since the
                // high byte is always written as 0.
                var data = Encoding.GetEncoding(1251).GetBytes(command[1]);
                pds.AddRange(new[] { Convert.ToByte(command[0], 16), (byte)data.Length, (byte)0 });
                pds.AddRange(data);
            }
            var frame = new MessageFrame(TtkNumber.Ttk2);
            frame.AddTag(new Tag(TagNumber.ReceiptPds, pds.ToArray()));
            return frame.GetPdsReceipt(true);
        }

        /// <summary>
        /// The default output is Medium font with one centered column 42 wide.
        /// </summary>
        const string Line = "<line fontSize=\"Medium\"><column width=\"42\" alignment=\"center\">{0}</column></line>\n";

        /// <summary>
        /// Two texts make two lines. A font or alignment command with no text after it adds no
        /// line. The characters &amp;, &lt; and &gt; are escaped.
        /// </summary>
        [Theory]
        [InlineData("0D:one|0D:two", "one", "two")]
        [InlineData("0D:one|1A:FontBig", "one", null)]
        [InlineData("0D:one|11:", "one", null)]
        [InlineData("0D:A & <B>", "A &amp; &lt;B&gt;", null)]
        public void ReceiptKeepsEveryTextAsWellFormedLines(string commands, string first, string second)
        {
            Assert.Equal(string.Format(Line, first) + (second == null ? "" : string.Format(Line, second)), Receipt(commands));
        }

        [Fact]
        public void PdsCommandBytesAreReadBackByTheReceiptParser()
        {
            // PdsCommand.ToBytes must write the same layout of code, length and data that the
            // receipt parser reads.
            var pds = Encoding.ASCII.GetBytes("PDS\u000202").Concat(new PdsCommand(0x0D, Encoding.ASCII.GetBytes("Hello")).ToBytes()).ToArray();
            var frame = new MessageFrame(TtkNumber.Ttk2);
            frame.AddTag(new Tag(TagNumber.ReceiptPds, pds));
            Assert.Equal(string.Format(Line, "Hello"), frame.GetPdsReceipt(true));
        }
    }
}
