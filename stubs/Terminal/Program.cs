// Stands in for the payment terminal device: a TCP server that answers the program's terminal requests.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Terminal
{
    internal static class Program
    {
        const string TerminalId = "10000001";
        const int AnswerDelayMs = 200;

        static readonly object logLock = new object();
        static readonly object stateLock = new object();
        static StreamWriter logFile;
        static int connections;
        static int operationCounter;
        static int dayCount;
        static long daySum;

        static readonly string declineAmount = Environment.GetEnvironmentVariable("TERMINAL_DECLINE_AMOUNT");
        static readonly bool failCloseDay = Environment.GetEnvironmentVariable("TERMINAL_FAIL_SRV_CLOSEDAY") == "1";
        static readonly int paymentDelayMs = ParseInt(Environment.GetEnvironmentVariable("TERMINAL_DELAY_MS"), 400);

        static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: mono Terminal.exe <port> [logfile]");
                return 2;
            }
            if (args.Length > 1)
            {
                logFile = new StreamWriter(args[1], true, new UTF8Encoding(false)) { AutoFlush = true };
            }
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Log("Terminal ready on port " + port);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                int id = Interlocked.Increment(ref connections);
                var thread = new Thread(() => Serve(client, id)) { IsBackground = true };
                thread.Start();
            }
        }

        /// <summary>Reads request frames until the peer closes; each is answered on its own thread.</summary>
        static void Serve(TcpClient client, int conn)
        {
            Log("CON open conn=" + conn);
            var writeLock = new object();
            try
            {
                using (client)
                {
                    var stream = client.GetStream();
                    while (true)
                    {
                        var head = ReadExact(stream, 2);
                        var body = head == null ? null : ReadExact(stream, (head[0] << 8) | head[1]);
                        if (body == null)
                        {
                            break;
                        }
                        Tlv request;
                        try
                        {
                            request = Tlv.Parse(body);
                        }
                        catch (Exception ex)
                        {
                            Log("ERR conn=" + conn + " bad frame (" + ex.Message + "): " + Tlv.Hex(body));
                            continue;
                        }
                        Log(Describe("REQ", request, conn));
                        var worker = new Thread(() => Answer(request, stream, writeLock, conn)) { IsBackground = true };
                        worker.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Log("ERR conn=" + conn + " " + ex.Message);
            }
            Log("CON close conn=" + conn);
        }

        static void Answer(Tlv request, NetworkStream stream, object writeLock, int conn)
        {
            string id = request.Text(0x01) ?? "UNK";
            Thread.Sleep(AnswerDelayMs);
            if (id == "PUR" || id == "AUT" || id == "AUH")
            {
                var info = Echo(request, "INF").Add(0x1F70, "1").Add(0x1F71, "Insert card");
                Send(info, stream, writeLock, conn);
                Thread.Sleep(paymentDelayMs);
            }
            Tlv reply;
            if (id == "PUR" || id == "AUT" || id == "AUH" || id == "CMP")
            {
                reply = Payment(request, id);
            }
            else if (id == "SRV")
            {
                reply = Service(request);
            }
            else
            {
                reply = Echo(request, id).Add(0x9B, "00");
            }
            Send(reply, stream, writeLock, conn);
        }

        static Tlv Echo(Tlv request, string id)
        {
            var reply = new Tlv { Ttk = request.Ttk };
            return reply.Add(0x81, id).Add(0x83, request.Get(0x03)).Add(0x82, request.Get(0x02));
        }

        static Tlv Payment(Tlv request, string id)
        {
            string amount = request.Text(0x04) ?? "0";
            if (declineAmount != null && declineAmount == amount)
            {
                return Echo(request, id).Add(0x9B, "TO").Add(0x9D, TerminalId);
            }
            int n = Interlocked.Increment(ref operationCounter);
            string invoice = (n % 1000000).ToString("D6");
            string auth = "A" + (n % 100000).ToString("D5");
            string rrn = (123400000000L + n).ToString("D12");
            lock (stateLock)
            {
                dayCount++;
                daySum += ParseLong(amount);
            }
            return Echo(request, id).Add(0x9B, "00").Add(0x84, amount).Add(0x8B, invoice).Add(0x8C, auth)
                .Add(0x9D, TerminalId)
                .Add(0x9E, PaymentReceipt(id, amount, invoice, auth, rrn, "КОПИЯ КАССИРА"))
                .Add(0x9F0E, PaymentReceipt(id, amount, invoice, auth, rrn, "КОПИЯ КЛИЕНТА"));
        }

        static byte[] PaymentReceipt(string id, string amount, string invoice, string auth, string rrn, string copy)
        {
            string title = id == "PUR" ? "ОПЛАТА" : id == "CMP" ? "ЗАВЕРШЕНИЕ РАСЧЕТА" : "ПРЕДАВТОРИЗАЦИЯ";
            // A line of its own: the converted XML then holds ">RRN:...<" (GetRrnFromPdsReceipt).
            return new Pds()
                .Block(0x12, "ТЕСТОВЫЙ ТЕРМИНАЛ", title)
                .Block(0x11, "Сумма: " + Rubles(ParseLong(amount)) + " RUB", "Чек: " + invoice, "Код авторизации: " + auth,
                    "RRN:" + rrn, "Терминал: " + TerminalId)
                .Block(0x12, "ОДОБРЕНО", copy)
                .End();
        }

        static Tlv Service(Tlv request)
        {
            var sub = request.Get(0x1A);
            if (sub == null || sub.Length == 0 || sub[0] != 0x02)
            {
                return Echo(request, "SRV").Add(0x9B, "00").Add(0x9D, TerminalId);
            }
            if (failCloseDay)
            {
                return Echo(request, "SRV").Add(0x9B, "05");
            }
            int count;
            long sum;
            lock (stateLock)
            {
                count = dayCount;
                sum = daySum;
                dayCount = 0;
                daySum = 0;
            }
            return Echo(request, "SRV").Add(0x9B, "00").Add(0x9D, TerminalId)
                .Add(0x9E, ReviseReceipt(count, sum, "КОПИЯ КАССИРА"))
                .Add(0x9F0E, ReviseReceipt(count, sum, "КОПИЯ БАНКА"));
        }

        static byte[] ReviseReceipt(int count, long sum, string copy)
        {
            return new Pds()
                .Block(0x12, "ТЕСТОВЫЙ ТЕРМИНАЛ", "СВЕРКА ИТОГОВ")
                .Block(0x11, "Операций: " + count, "Сумма: " + Rubles(sum) + " RUB", "Терминал: " + TerminalId)
                .Block(0x12, "ИТОГИ СОВПАЛИ", copy)
                .End();
        }

        static void Send(Tlv reply, NetworkStream stream, object writeLock, int conn)
        {
            var frame = reply.ToReplyFrame();
            try
            {
                lock (writeLock)
                {
                    stream.Write(frame, 0, frame.Length);
                }
                Log(Describe("RSP", reply, conn));
            }
            catch (Exception ex)
            {
                Log("ERR conn=" + conn + " send failed: " + Describe("RSP", reply, conn) + " (" + ex.Message + ")");
            }
        }

        static readonly int[] LoggedTags = { 0x01, 0x81, 0x03, 0x83, 0x02, 0x82, 0x9B, 0x04, 0x84, 0x1A, 0x0B, 0x8B, 0x0C, 0x8C, 0x18, 0x1F70 };
        static readonly string[] LoggedNames = { "", "", "ern", "ern", "ecr", "ecr", "rc", "amount", "amount", "sub", "inv", "inv", "auth", "auth", "rrn", "status" };

        /// <summary>"REQ SRV ern=1767225600 ecr=1 sub=03 conn=1": message id first, then the tags present.</summary>
        static string Describe(string kind, Tlv frame, int conn)
        {
            var line = new StringBuilder(kind);
            for (int i = 0; i < LoggedTags.Length; i++)
            {
                var value = frame.Get(LoggedTags[i]);
                if (value == null)
                {
                    continue;
                }
                string text = LoggedTags[i] == 0x1A ? Tlv.Hex(value) : Encoding.ASCII.GetString(value);
                line.Append(LoggedNames[i].Length == 0 ? " " + text : " " + LoggedNames[i] + "=" + text);
            }
            if (frame.Get(0x9E) != null || frame.Get(0x9F0E) != null)
            {
                line.Append(" receipt=yes");
            }
            return line.Append(" conn=").Append(conn).ToString();
        }

        static void Log(string line)
        {
            lock (logLock)
            {
                Console.WriteLine(line);
                Console.Out.Flush();
                if (logFile != null)
                {
                    logFile.WriteLine(line);
                }
            }
        }

        static byte[] ReadExact(Stream stream, int count)
        {
            var buffer = new byte[count];
            int done = 0;
            while (done < count)
            {
                int n = stream.Read(buffer, done, count - done);
                if (n <= 0)
                {
                    return null;
                }
                done += n;
            }
            return buffer;
        }

        static string Rubles(long minor)
        {
            return (minor / 100).ToString(CultureInfo.InvariantCulture) + "." + (minor % 100).ToString("D2");
        }

        static long ParseLong(string s)
        {
            long v;
            return long.TryParse(s, out v) ? v : 0;
        }

        static int ParseInt(string s, int fallback)
        {
            int v;
            return int.TryParse(s, out v) ? v : fallback;
        }
    }
}
