/*
 * Tests loading and saving of settings files and reading named sections of a service's
 * .exe.config, using the per-test folder tree that TempRoot builds for service "Svc". Each test
 * writes its inputs as UTF-16 files under that tree, builds a SettingsManager over the shared
 * Context, and checks which value comes back or which exception is thrown.
 */
using System;
using System.IO;
using System.Linq;
using DaltaFen.Foundation.Common.Infrastructure.ApplicationBootstrapping;
using DaltaFen.Foundation.Common.Infrastructure.Configuration;
using Xunit;

namespace DaltaFen.Tests.Foundation
{
    /// <summary>
    /// Its class name is the file name the tests write and read (DemoSettings.xml), and Count gives
    /// the round trip an integer value to check.
    /// </summary>
    public class DemoSettings
    {
        public string Name { get; set; }
        public int Count { get; set; }
    }

    /// <summary>
    /// No test writes a usable file for this type, so Load must fail and LoadOrDefault must fall
    /// back.
    /// </summary>
    public class AbsentSettings
    {
        public string Name { get; set; }
    }

    [Collection("Foundation")]
    public class SettingsTests : TempRoot
    {
        [Theory]
        [InlineData("config/Svc,config,bin", "config/Svc")]
        [InlineData("config,bin", "config")]
        [InlineData("bin", "bin")]
        [InlineData("", "app.config")]
        public void Load_takes_instance_then_shared_then_exe_folder_then_app_config(string places, string expected)
        {
            // RemoveEmptyEntries turns the empty row into no folders, so that case writes nothing
            // and the expected Name "app.config" comes from no file written here.
            foreach (var place in places.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Each copy's Name is its own folder. For "config,bin" the expected "config" shows
                // that the shared config folder outranks the exe folder.
                Write(place + "/DemoSettings.xml", "<DemoSettings><Name>" + place + "</Name></DemoSettings>");
            }

            Assert.Equal(expected, new SettingsManager(Context).Load<DemoSettings>().Name);
        }

        [Fact]
        public void Saved_settings_are_written_as_utf16_and_load_back()
        {
            var manager = new SettingsManager(Context);

            manager.Save(new DemoSettings { Name = "saved", Count = 3 });

            // The saved file is expected directly under Context.ServiceSettingsPath.
            byte[] bytes = File.ReadAllBytes(Path.Combine(Context.ServiceSettingsPath, "DemoSettings.xml"));
            // FF FE is the little-endian UTF-16 byte order mark.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, bytes.Take(2).ToArray());
            Assert.Equal(3, manager.Load<DemoSettings>().Count);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<AbsentSettings><Name>")]
        public void Load_throws_SettingsLoadException_when_settings_are_missing_or_broken(string instanceFile)
        {
            // A null row writes nothing at all. The other row writes an unclosed element, so the
            // instance file exists but is not valid XML.
            if (instanceFile != null)
            {
                Write("config/Svc/AbsentSettings.xml", instanceFile);
            }

            Assert.Throws<SettingsLoadException>(() => new SettingsManager(Context).Load<AbsentSettings>());
        }

        [Fact]
        public void LoadOrDefault_gives_the_default_when_no_settings_exist()
        {
            var fallback = new AbsentSettings();

            // Same, not Equal: the caller's own instance must come back, not a copy or a new
            // default.
            Assert.Same(fallback, new SettingsManager(Context).LoadOrDefault(fallback));
        }

        [Theory]
        [InlineData("Demo", null)]
        [InlineData("Missing", typeof(CustomConfigurationNotFoundException))]
        [InlineData("Broken", typeof(CustomConfigurationException))]
        public void Fetcher_reads_a_named_section_of_a_config_file(string section, Type error)
        {
            // Both sections use IgnoreSectionHandler, so the configuration system does not read
            // their content. Broken holds Count "x", which cannot become an int, and "Missing" is
            // never declared.
            string file = Write("bin/Svc.exe.config",
                "<configuration><configSections>" +
                "<section name=\"Demo\" type=\"System.Configuration.IgnoreSectionHandler\" />" +
                "<section name=\"Broken\" type=\"System.Configuration.IgnoreSectionHandler\" />" +
                "</configSections><Demo><Name>n</Name><Count>2</Count></Demo><Broken><Count>x</Count></Broken></configuration>");

            Func<DemoSettings> fetch = () => ConfigurationFetcher.FetchConfigurationSection<DemoSettings>(new FileInfo(file), section);

            // A null error type means the fetch must succeed and read Count 2 from Demo.
            if (error == null)
            {
                Assert.Equal(2, fetch().Count);
            }
            else
            {
                Assert.Throws(error, () => fetch());
            }
        }
    }
}
