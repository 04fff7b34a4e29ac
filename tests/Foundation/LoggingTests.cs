/*
 * Tests that the service bootstrapper and Log4NetConfigurator find a log4net configuration under
 * the temporary root and then log through it. Config is a minimal file appender whose path comes
 * from the LogPath property, with a "level logger - message" layout, so written lines can be
 * matched as plain text.
 */
using System;
using System.IO;
using DaltaFen.Foundation.Common.Infrastructure.ApplicationBootstrapping;
using LoggingFoundation;
using Xunit;

namespace DaltaFen.Tests.Foundation
{
    [Collection("Foundation")]
    public class LoggingTests : TempRoot
    {
        private const string Config =
            "<log4net><appender name=\"f\" type=\"log4net.Appender.FileAppender\">" +
            "<file type=\"log4net.Util.PatternString\" value=\"%property{LogPath}\" />" +
            "<layout type=\"log4net.Layout.PatternLayout\"><conversionPattern value=\"%level %logger - %message%newline\" /></layout>" +
            "</appender><root><level value=\"DEBUG\" /><appender-ref ref=\"f\" /></root></log4net>";

        private static string ReadShared(string path)
        {
            // Opens with FileShare.ReadWrite because the file appender may still hold the log file
            // open for writing.
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void Bootstrapper_creates_folders_and_logs_through_log4net_config()
        {
            Write("config/Svc/log4net.config", Config);

            // The log file is expected under ServiceLogsPath, named after the test assembly; a
            // main that completes gives exit code 0.
            int code = DaltaFenServiceBootstrapper.Run(() => LogManager.GetLogger("Main").Info("hello"), Context, GetType().Assembly);

            Assert.Equal(0, code);
            Assert.True(Directory.Exists(Context.ServiceDataPath));
            string log = ReadShared(Path.Combine(Context.ServiceLogsPath, "DaltaFen.Tests.log"));
            // The bootstrapper logs where its configuration came from at DEBUG level, ahead of the
            // main's own line.
            Assert.Contains("DEBUG DaltaFenServiceBootstrapper - Logging configured from [", log);
            Assert.Contains("INFO Main - hello", log);
        }

        [Theory]
        [InlineData("config/Svc,bin,", "config/Svc")]
        [InlineData("bin,", "bin")]
        [InlineData("", "")]
        public void Log4net_config_is_taken_from_service_settings_then_exe_folder_then_installation(string places, string expected)
        {
            // The trailing comma adds an empty place, so a configuration is also written at the
            // root itself. The first row writes all three locations and expects config/Svc to win;
            // the second expects bin to beat the root.
            foreach (var place in places.Split(','))
            {
                Write(Path.Combine(place, "log4net.config"), Config);
            }

            string info = new Log4NetConfigurator().ConfigureFor(Context, "Svc");

            // With an empty expected value, Path.Combine leaves the path at the root's own
            // log4net.config.
            Assert.Equal("Logging configured from [" + Path.Combine(Root, expected, "log4net.config") + "]", info);
        }

        [Fact]
        public void Bootstrapper_reports_a_failing_main_on_stderr_and_returns_1()
        {
            Write("bin/log4net.config", Config);
            var stderr = new StringWriter();
            TextWriter saved = Console.Error;
            // Console.Error is redirected to capture what the bootstrapper reports; finally
            // restores it for later tests.
            Console.SetError(stderr);
            try
            {
                // A main that throws gives exit code 1, with the exception's message written to
                // standard error.
                Assert.Equal(1, DaltaFenServiceBootstrapper.Run(() => { throw new InvalidOperationException("boom"); }, Context, GetType().Assembly));
            }
            finally
            {
                Console.SetError(saved);
            }
            Assert.Contains("boom", stderr.ToString());
        }
    }
}
