/*
 * Unit tests for shared infrastructure: property polling, the network indicator and its
 * signal-level strategy, event synchronization, collections, serialization helpers, descriptive
 * enumerations, the file system wrapper, configuration reading and the current-user registry. The
 * nested classes are fixtures. Scripted and OneThenNull are polled targets whose property changes
 * from read to read, Handler records the event a poller raises, and Publisher delivers each
 * published object to the registered handlers that implement IEventHandler for its type. Threaded
 * tests wait on ManualResetEventSlim, SpinWait or Task.Wait with a ten-second ceiling instead of
 * sleeping.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using DaltaFen.Foundation.Common.ClassDesigne;
using DaltaFen.Foundation.Common.Collections;
using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.Foundation.Common.Infrastructure.Configuration;
using DaltaFen.Foundation.Common.Infrastructure.EventAggregator;
using DaltaFen.Foundation.Common.Infrastructure.NetworkIndicator;
using DaltaFen.Foundation.Common.Infrastructure.PropertyPolling;
using DaltaFen.Foundation.Common.Utils;
using DaltaFen.Foundation.Common.Utils.Serialization;
using DaltaFen.FrPrinter.Core;
using Microsoft.Win32;
using Xunit;

namespace DaltaFen.Tests.Foundation
{
    public class CommonTests
    {
        /// <summary>A polled object whose property gives the scripted values in turn, then keeps the last.</summary>
        public class Scripted
        {
            /// <summary>
            /// Holds the values not yet read, in the order given.
            /// </summary>
            private readonly Queue<int> values;
            /// <summary>
            /// The value returned once the queue is empty; it stays 0 if no values were given.
            /// </summary>
            private int last;
            /// <summary>
            /// Set on the first read after the queue runs out, so a test knows every scripted value
            /// has been handed to the poller.
            /// </summary>
            public readonly ManualResetEventSlim Exhausted = new ManualResetEventSlim();

            public Scripted(params int[] values)
            {
                this.values = new Queue<int>(values);
            }

            public int Value
            {
                get
                {
                    // The poller reads from its own thread, and the lock keeps the dequeue and the
                    // update of last together should reads overlap.
                    lock (values)
                    {
                        if (values.Count > 0) last = values.Dequeue();
                        else Exhausted.Set();
                        return last;
                    }
                }
            }
        }

        /// <summary>A nullable property that reads 1 once, then null.</summary>
        public class OneThenNull
        {
            private int reads;
            /// <summary>
            /// The first read returns 1 and every later read returns null, giving a poller exactly
            /// one change, to null.
            /// </summary>
            public int? Value { get { return reads++ == 0 ? 1 : (int?)null; } }
        }

        public class Handler
        {
            public readonly ManualResetEventSlim Called = new ManualResetEventSlim();
            /// <summary>
            /// Written on the poller's thread before Called is set, so a test reads it only after
            /// Called.Wait returns true.
            /// </summary>
            public SimpleEvent Seen;

            public void OnValue(object sender, SimpleEvent e)
            {
                Seen = e;
                Called.Set();
            }
        }

        /// <summary>The caller's event aggregator, handed to EventSynchronizer.</summary>
        private class Publisher : IEventPublisher
        {
            private readonly List<object> handlers = new List<object>();

            public void Register(object handler) { handlers.Add(handler); }
            public void Unregister(object handler) { handlers.Remove(handler); }
            public void Publish<T>() where T : new() { Publish(new T()); }
            public void OnHandlerError(Action<Exception> action) { }

            public void Publish<T>(T data)
            {
                // OfType picks handlers by the static type T. ToArray takes a snapshot, so a
                // handler may register or unregister during Handle without changing the list being
                // enumerated.
                foreach (var handler in handlers.OfType<IEventHandler<T>>().ToArray()) handler.Handle(data);
            }
        }

        public class First { }
        public class Second { }

        public class Coin : DescriptiveEnumeration<Coin, int>
        {
            /// <summary>
            /// Two members with distinct values, listed in declaration order, for the lookup tests.
            /// </summary>
            public static readonly Coin Ruble = new Coin("Ruble", 100);
            public static readonly Coin Kopeck = new Coin("Kopeck", 1);
            private Coin(string description, int value) : base(description, value) { }
        }

        public class Clash : DescriptiveEnumeration<Clash, int>
        {
            /// <summary>
            /// Two members share the value 1, which the enumeration test expects HasMember to
            /// refuse with ApplicationException.
            /// </summary>
            public static readonly Clash A = new Clash("A", 1);
            public static readonly Clash B = new Clash("B", 1);
            private Clash(string description, int value) : base(description, value) { }
        }

        [Theory]
        [InlineData(null, null, "0>1 1>2 2>1 1>3")]
        [InlineData(null, 1, "0>1 2>1")]
        [InlineData(2, 1, "2>1")]
        public void Poller_reports_any_change_a_change_to_a_value_or_from_one_value_to_another(int? from, int? to, string expected)
        {
            // The property reads 0, 1, 2, 1, 3. With no filter, every change is reported. With
            // ExpectedValue 1, only changes that end at 1 are reported (0>1 and 2>1). With a from
            // value of 2 as well, only 2>1 is reported.
            var target = new Scripted(0, 1, 2, 1, 3);
            var settings = new PropertyPollerSettings(target, "Value", 5);
            if (from != null) settings.ExpectedChangeFromValue = from.Value;
            if (to != null) settings.ExpectedValue = to.Value;
            var seen = new List<string>();
            var poller = new PropertyPoller(settings, (sender, e) => seen.Add(e.OldValue + ">" + e.NewValue));

            poller.Start();
            // Exhausted is set only on a read after the last scripted value, so by then the poller
            // has seen every change.
            Assert.True(target.Exhausted.Wait(10000));
            poller.Stop();

            Assert.Equal(expected, string.Join(" ", seen));
        }

        [Fact]
        public void Polling_controller_binds_pollers_from_xml_to_handler_methods()
        {
            // Binds the polled property Value to the handler method OnValue by name, with an int
            // target value of 2.
            var root = XmlHelper.ToXmlDocument("<pollers><property name=\"Value\"><handler>OnValue</handler>" +
                "<timeout>5</timeout><toValue type=\"int\">2</toValue></property></pollers>").DocumentElement;
            var handler = new Handler();
            var controller = new PropertyPollingController();

            controller.ReadConfiguration(new Scripted(0, 1, 2), handler, root);
            controller.StartAll();
            Assert.True(handler.Called.Wait(10000));
            controller.StopAll();

            // The script 0, 1, 2 changes twice, but only 1>2 reaches the target of 2, so the
            // handler sees the boxed ints 1 and 2.
            Assert.Equal(new object[] { 1, 2 }, new[] { handler.Seen.OldValue, handler.Seen.NewValue });
        }

        [Fact]
        public void Poller_takes_null_as_the_expected_value_of_a_nullable_property()
        {
            var handler = new Handler();
            // ExpectedValue is set explicitly to null, and the test expects this to mean "wait for
            // null" rather than "no target", so the change from 1 to null is reported.
            var poller = new PropertyPoller(new PropertyPollerSettings(new OneThenNull(), "Value", 5) { ExpectedValue = null }, handler.OnValue);

            poller.Start();
            Assert.True(handler.Called.Wait(10000));
            poller.Stop();

            Assert.Null(handler.Seen.NewValue);
        }

        [Fact]
        public void A_change_handler_may_stop_its_own_poller()
        {
            var stopped = new ManualResetEventSlim();
            PropertyPoller poller = null;
            // The lambda captures the variable, which is assigned before Start, so poller is set
            // by the time the handler runs. The handler stops its own poller from inside the
            // change callback, and the test expects this to finish.
            poller = new PropertyPoller(new PropertyPollerSettings(new Scripted(0, 1), "Value", 5), (sender, e) => { poller.Stop(); stopped.Set(); });

            poller.Start();

            Assert.True(stopped.Wait(10000));
        }

        [Fact]
        public void Network_indicator_sees_the_loopback_answer_pings()
        {
            var settings = new NetworkIndicatorSettings { HostName = "127.0.0.1", PacketSize = 32, SocketTimeout = 1000, SamplingTime = 20, MaxFailingPackets = 3 };
            var indicator = new NetworkIndicator(settings, new Ping(), new DefaultSignalLevelCalculationStrategy(settings));

            // A direct ping of the loopback address is expected to report 2 transmitted packets.
            Assert.Equal(2, new Ping().PingHost("127.0.0.1", 32, 2, 1000).TransmitedPackets);
            indicator.Start();
            try
            {
                // SpinUntil polls IsNetworkAvailable until it turns true or ten seconds pass; Stop
                // in finally ends the indicator's pinging either way.
                Assert.True(SpinWait.SpinUntil(indicator.IsNetworkAvailable, 10000));
            }
            finally
            {
                indicator.Stop();
            }
        }

        [Theory]
        [InlineData("5 -1 7", 2.0 / 3)]
        [InlineData("-1 -1 5 6 7", 1.0)]   // only the last 3 count
        [InlineData("5 6 down", 0.0)]      // a network error clears the history
        public void Signal_level_is_the_share_of_answered_pings_among_the_last_n(string pings, double level)
        {
            // With MaxFailingPackets 3, only the last three ping results count. For "5 -1 7", the
            // -1 is an unanswered ping, giving 2 of 3 answered. For "-1 -1 5 6 7", the window is 5
            // 6 7, giving 1.0. For "5 6 down", OnNetworkDown empties the history, giving 0.
            var strategy = new DefaultSignalLevelCalculationStrategy(new NetworkIndicatorSettings { MaxFailingPackets = 3 });
            foreach (var ping in pings.Split(' '))
            {
                if (ping == "down")
                {
                    strategy.OnNetworkDown();
                    continue;
                }
                var result = new PingResult();
                result.AddPingResult(int.Parse(ping));
                strategy.AddPingResult(result);
            }

            // Compares to six decimal places, since 2/3 has no exact double.
            Assert.Equal(level, strategy.GetSignalLevel(), 6);
            // The network is expected to count as available exactly when the level is above zero.
            Assert.Equal(level != 0, strategy.IsNetworkAvailable());
        }

        [Fact]
        public void Synchronizer_runs_the_action_once_both_events_were_seen_until_disposed()
        {
            var publisher = new Publisher();
            int runs = 0;
            // The synchronizer's action only increments runs, so the count shows how many times it
            // ran.
            var synchronizer = new EventSynchronizer<First, Second>(publisher, () => runs++);

            publisher.Publish(new First());
            Assert.Equal(0, runs);
            // Uses the parameterless overload, which publishes a new Second, so both delivery
            // paths of Publisher are exercised.
            publisher.Publish<Second>();
            Assert.Equal(1, runs);
            synchronizer.Dispose();
            // After Dispose, a further Second must not run the action again.
            publisher.Publish(new Second());
            Assert.Equal(1, runs);
        }

        [Theory]
        [InlineData("21", 1)]
        [InlineData("11", 0)]
        public void Synchronizer_takes_the_events_in_either_order_and_needs_both(string order, int runs)
        {
            var publisher = new Publisher();
            int count = 0;
            // The synchronizer is not kept in a variable; the runs counted below come only through
            // the publisher's delivery to it.
            new EventSynchronizer<First, Second>(publisher, () => count++);

            // "21" publishes Second then First and should run once; "11" sends First twice, never
            // completes the pair, and should not run.
            foreach (var e in order)
            {
                if (e == '1') publisher.Publish(new First());
                else publisher.Publish(new Second());
            }

            Assert.Equal(runs, count);
        }

        [Fact]
        public void Circular_list_keeps_the_last_n_items()
        {
            // Capacity 3, so adding 1 to 5 drops the two oldest and keeps 3, 4, 5 in insertion
            // order.
            var list = new CircularList<int>(3);
            list.Add(new[] { 1, 2, 3, 4, 5 });

            Assert.Equal(new[] { 3, 4, 5 }, list);
        }

        [Fact]
        public void Blocking_queue_holds_a_reader_until_an_item_arrives()
        {
            var queue = new BlockingQueue<string>();
            // The reader runs on the thread pool. Wait(100) returning false shows Dequeue blocks
            // on an empty queue, and after Enqueue it returns "a".
            Task<string> reader = Task.Run(() => queue.Dequeue());

            Assert.False(reader.Wait(100));
            queue.Enqueue("a");
            Assert.True(reader.Wait(10000));
            Assert.Equal("a", reader.Result);
        }

        [Theory]
        [InlineData("")]
        [InlineData("a=1,b=2")]
        public void Serializable_dictionary_survives_an_xml_round_trip(string entries)
        {
            // The empty row yields an empty dictionary because RemoveEmptyEntries drops the lone
            // empty string; "a=1,b=2" yields two entries.
            var dictionary = new SerializableDictionary<string, int>(entries.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Split('=')).ToDictionary(x => x[0], x => int.Parse(x[1])));
            var serializer = new XmlSerializer(typeof(SerializableDictionary<string, int>));
            var writer = new StringWriter();

            serializer.Serialize(writer, dictionary);
            var copy = (SerializableDictionary<string, int>)serializer.Deserialize(new StringReader(writer.ToString()));

            // Assert.Equal compares the dictionaries as collections of key-value pairs, so the
            // copy must hold the same entries.
            Assert.Equal(dictionary, copy);
        }

        [Fact]
        public void Serializable_dictionary_survives_a_binary_round_trip()
        {
            var dictionary = new SerializableDictionary<string, int> { { "a", 1 } };

            byte[] data = BinarySerializationHelper.Serialize(dictionary);

            Assert.Equal(dictionary, BinarySerializationHelper.Deserialize<SerializableDictionary<string, int>>(data));
        }

        [Fact]
        public void Descriptive_enumeration_finds_members_by_value()
        {
            // Members come back in declaration order; lookup by the string "1" must return the
            // Kopeck instance itself, and the value 5, which no member has, throws
            // ArgumentException.
            Assert.Equal(new[] { Coin.Ruble, Coin.Kopeck }, Coin.GetEnumMembers());
            Assert.Same(Coin.Kopeck, Coin.GetMemberByStringValue("1"));
            Assert.Equal("Ruble", Coin.GetMemberDescription(100));
            Assert.Throws<ArgumentException>(() => Coin.GetMemberByValue(5));
            Assert.Throws<ApplicationException>(() => Clash.HasMember(1));
        }

        [Theory]
        [InlineData(false, "FF-FE")]     // the file system's own default: UTF-16
        [InlineData(true, "EF-BB-BF")]   // another encoding is read by its BOM
        public void File_system_text_is_utf16_by_default_and_read_by_bom(bool utf8, string bom)
        {
            var fileSystem = new FileSystem();
            string file = Path.GetTempFileName();
            // Non-ASCII text makes the encoding visible in the bytes written.
            const string text = "Чек №1";
            try
            {
                if (utf8) File.WriteAllText(file, text, new UTF8Encoding(true));
                else fileSystem.WriteAllText(file, text);

                // BitConverter.ToString renders bytes as hyphenated hex; FF-FE is the UTF-16
                // little-endian byte order mark and EF-BB-BF the UTF-8 one.
                Assert.StartsWith(bom, BitConverter.ToString(File.ReadAllBytes(file)));
                // In both cases ReadAllText must return the original text, so it has to pick the
                // encoding from the mark it finds.
                Assert.Equal(text, fileSystem.ReadAllText(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Copy_directory_puts_each_file_at_its_own_level()
        {
            // A fresh folder under the temp path, deleted with all its contents in finally.
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string source = Path.Combine(root, "a"), dest = Path.Combine(root, "c");
            // The source holds t.txt at the top and x.bin in subfolder b; the copy must keep each
            // at the same depth.
            Directory.CreateDirectory(Path.Combine(source, "b"));
            File.WriteAllText(Path.Combine(source, "t.txt"), "t");
            File.WriteAllText(Path.Combine(source, "b", "x.bin"), "x");
            try
            {
                new FileSystem().CopyDirectory(source, dest);

                Assert.Equal(new[] { "t.txt" }, Directory.GetFiles(dest).Select(Path.GetFileName));
                Assert.Equal("x", File.ReadAllText(Path.Combine(dest, "b", "x.bin")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void Directory_context_on_an_existing_folder_keeps_it()
        {
            string folder = FileSystem.CreateTempDirectory();

            // Creating the context on a folder that already exists and disposing it must leave the
            // folder in place; the test then removes the folder itself.
            CurrentDirectoryContext.Create(folder).Dispose();

            Assert.True(Directory.Exists(folder));
            Directory.Delete(folder);
        }

        [Fact]
        public void XPath_reader_reads_a_value_from_a_section_of_the_app_config()
        {
            // Reads the Name element of the DemoSettings section from the test assembly's
            // configuration file.
            Assert.Equal("app.config", new XPathConfigurationReader("DemoSettings").ReadParameterByXPath("Name"));
        }

        [Fact]
        public void XPath_reader_signals_a_parameter_missing_from_the_section()
        {
            Assert.Throws<ConfigurationErrorsException>(() => new XPathConfigurationReader("DemoSettings").ReadParameterByXPath("Missing"));
        }

        [Fact]
        public void System_registry_keeps_current_user_values()
        {
            // A unique key name per run, so runs do not share registry state.
            string key = @"Software\DaltaFenTests" + Guid.NewGuid().ToString("N");
            var registry = new SystemRegistry();
            // The key is created first; the last assertion shows that SetValueToCurrentUser throws
            // ApplicationException when the key is absent.
            Registry.CurrentUser.CreateSubKey(key).Close();

            registry.SetValueToCurrentUser(key, "Port", "62501");
            Assert.Equal("62501", registry.GetValueFromCurrentUser(key, "Port", null));
            // GetValuesFromCurrentUser returns the values' data, so the single value gives
            // "62501".
            Assert.Equal(new[] { "62501" }, registry.GetValuesFromCurrentUser(key));
            registry.DeleteValueFromCurrentUser(key, "Port");
            // Once the value is deleted, the supplied default is returned.
            Assert.Equal("none", registry.GetValueFromCurrentUser(key, "Port", "none"));

            Registry.CurrentUser.DeleteSubKeyTree(key);
            Assert.False(registry.IsKeyExistsInCurrentUser(key));
            Assert.Throws<ApplicationException>(() => registry.SetValueToCurrentUser(key, "Port", "1"));
        }
    }
}
