/*
 * Checks the settings store: the defaults it writes on first use, later sets replacing earlier
 * ones, and empty text for keys never set or null.
 */
using System;
using System.IO;
using System.Linq;
using TelveTra.BusinessModel.Entities;
using TelveTra.Interops;
using Xunit;

namespace TelveTra.Tests
{
    /// <summary>
    /// The settings file lies under ApplicationData, which Mono takes from XDG_CONFIG_HOME: it is
    /// pointed at a temporary folder before the first use, never at the real one.
    /// </summary>
    public class SettingsFileTests
    {
        /// <summary>
        /// A static constructor runs once, before the first instance of the class exists, so the
        /// variable is in place before any test calls ConfigurationService.
        /// </summary>
        static SettingsFileTests()
        {
            string folder = Path.Combine(Path.GetTempPath(), "telvetra-tests-" + Guid.NewGuid().ToString("N"), "config");
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        }

        [Fact]
        public void FirstUseWritesTheDefaults()
        {
            ConfigurationService settings = ConfigurationService.Instance();
            var sd = ChannelFileManager.ReadSDChannels();

            Assert.Equal("50", settings.GetConfigValue(ConfigurationService.VOLUME));
            Assert.Equal("5", settings.GetConfigValue(ConfigurationService.MENU_ALIVE_DURATION));
            // The HD flag is stored as Boolean text, hence "False" with a capital F.
            Assert.Equal("False", settings.GetConfigValue(ConfigurationService.HD_MODE));
            Channel[] favourites = ObjectSerializer<Channel[]>.DeserializeObject(settings.GetConfigValue(ConfigurationService.FAVOURITES));
            // The default favourites are the first ten SD channels in order, which needs the SD
            // list of at least ten that ChannelListTests asserts.
            Assert.Equal(sd.Take(10).Select(c => c.Number), favourites.Select(c => c.Number));
            Assert.Equal(sd.First().Request, ObjectSerializer<Channel>.DeserializeObject(settings.GetConfigValue(ConfigurationService.CURRENT_CHANNEL)).Request);
            Assert.Equal("Dark", ObjectSerializer<ThemeData>.DeserializeObject(settings.GetConfigValue(ConfigurationService.SKIN)).ThemeName);
        }

        [Fact]
        public void ValuesAreSetReadBackAndReplaced()
        {
            ConfigurationService settings = ConfigurationService.Instance();

            settings.SetConfigValue(ConfigurationService.STREAM_SERVER_IP, "receiver.test");
            settings.SetConfigValue(ConfigurationService.QUICK_LINK, "first");
            // Reading the key after both sets gives only the later value.
            settings.SetConfigValue(ConfigurationService.QUICK_LINK, "second");

            Assert.Equal("receiver.test", settings.GetConfigValue(ConfigurationService.STREAM_SERVER_IP));
            Assert.Equal("second", settings.GetConfigValue(ConfigurationService.QUICK_LINK));
        }

        [Fact]
        public void KeysNeverSetReadAsEmptyAndStoredNullComesBackNull()
        {
            ConfigurationService settings = ConfigurationService.Instance();

            // A key never stored, or a null key, reads as an empty string rather than null.
            Assert.Equal("", settings.GetConfigValue("NeverSet"));
            Assert.Equal("", settings.GetConfigValue(null));
            // The stored receiver defaults to text that deserializes to null, and serializing null
            // gives an empty string, so null survives a write and a read.
            Assert.Null(ObjectSerializer<Receiver>.DeserializeObject(settings.GetConfigValue(ConfigurationService.SELECTED_RECEIVER)));
            Assert.Equal("", ObjectSerializer<Receiver>.SerializeObject(null));
        }
    }
}
