using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using TelveTra.BusinessModel.Entities;

/* The setter method updates one item in the config. If you attempt to add a config item
 * that already exists, it updates its value.
 */

namespace TelveTra.Interops
{
    /// <summary>
    /// Per-user settings stored as appSettings in a config file under the roaming ApplicationData
    /// folder.
    /// </summary>
    public class ConfigurationService
    {
        private static readonly string APPLICATION_DIRECTORY = @"\TelveTra";
        private static readonly string CONFIG_FILENAME = @"\AppConfig.config";

        /// <summary>
        /// Stores all configuration keys that are used in this application.
        /// </summary>
        #region Configuration Keys
        public static readonly string MENU_ALIVE_DURATION = "MenuAliveDuration";
        public static readonly string FAVOURITES = "Favourites";
        public static readonly string CURRENT_CHANNEL = "CurrentChannel";
        public static readonly string VOLUME = "Volume";
        public static readonly string STREAM_SERVER_IP = "StreamServerIP";
        public static readonly string QUICK_LINK = "QuickLink";
        public static readonly string SELECTED_RECEIVER = "SelectedReceiver";
        public static readonly string SKIN = "Skin";
        public static readonly string HD_MODE = "HDMode";
        #endregion
        /// <summary>
        /// The lazy singleton below has no locking, so two threads calling Instance at the same
        /// time may each build an instance.
        /// </summary>
        private static ConfigurationService _configurationService;
        private string _configFileName;

        /// <summary>
        /// Gets the static instance of ConfigurationService.
        /// </summary>
        /// <returns>The static instance of ConfigurationService.</returns>
        public static ConfigurationService Instance()
        {
            if (_configurationService == null)
            {
                _configurationService = new ConfigurationService();
            }
            return _configurationService;
        }

        private ConfigurationService()
        {
            var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + APPLICATION_DIRECTORY;

            // Example path: "<ApplicationData>\TelveTra\AppConfig.config"; both constants carry
            // their leading backslash.
            _configFileName = folderPath + CONFIG_FILENAME;

            // Defaults are written only when the file is missing; an existing file with missing
            // keys is left as is, and GetConfigValue returns "" for those keys.
            if (!File.Exists(_configFileName))
            {
                Directory.CreateDirectory(folderPath);

                var createConfigFileBuilder = new StringBuilder();
                // Only the configuration root is written; OpenMappedExeConfiguration supplies the
                // appSettings section when values are first saved.
                createConfigFileBuilder.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                createConfigFileBuilder.AppendLine("<configuration>");
                createConfigFileBuilder.AppendLine("</configuration>");

                File.WriteAllText(_configFileName,createConfigFileBuilder.ToString());

                try
                {
                    CreateInitialConfigurationValues();
                }
                catch
                {
                    // Without its defaults the file goes again, so that the next start writes them.
                    File.Delete(_configFileName);
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets the value of the specified config element.
        /// </summary>
        /// <param name="key">The name of the config key to look for.</param>
        /// <returns>The value of the config key.</returns>
        public string GetConfigValue(string key)
        {
            // A null key returns "", the same as an absent key, so callers cannot tell the two
            // apart.
            if (key != null)
            {
                var exeMap = new ExeConfigurationFileMap()
                {
                    ExeConfigFilename = _configFileName
                };

                // The file is reopened on every call, so edits made by other processes are seen,
                // at the cost of parsing it each time.
                var config = ConfigurationManager.OpenMappedExeConfiguration(exeMap, ConfigurationUserLevel.None);

                // Get requested Key value
                return config.AppSettings.Settings[key] != null ? config.AppSettings.Settings[key].Value : "";
                
            }

            return "";
        }

        /// <summary>
        /// Sets a configuration value for a given key.
        /// </summary>
        /// <param name="key">The name of the configuration key to set.</param>
        /// <param name="value">The value to add to the configuration.</param>
        public void SetConfigValue(string key, string value)
        {
            if (key != null)
            {
                var exeMap = new ExeConfigurationFileMap();
                exeMap.ExeConfigFilename = _configFileName;

                var config = ConfigurationManager.OpenMappedExeConfiguration(exeMap, ConfigurationUserLevel.None);

                // if not exist, add key
                if (!config.AppSettings.Settings.AllKeys.Contains(key))
                {
                    config.AppSettings.Settings.Add(key, value);
                }
                else
                {
                    // change key value
                    config.AppSettings.Settings[key].Value = value;
                }

                // Modified mode writes only changed settings; the file is reopened and saved for
                // every single key.
                config.Save(ConfigurationSaveMode.Modified);
            }
        }

        private void CreateInitialConfigurationValues()
        {
            SetConfigValue(MENU_ALIVE_DURATION, "5");

            // first 10
            // Allways use for stream server
            SetConfigValue(FAVOURITES, ObjectSerializer<Channel[]>.SerializeObject(ChannelFileManager.ReadSDChannels().Take(10).ToArray()));

            // First
            // Allways use for stream server
            SetConfigValue(CURRENT_CHANNEL, ObjectSerializer<Channel>.SerializeObject(ChannelFileManager.ReadSDChannels().First()));

            SetConfigValue(VOLUME, "50");

            SetConfigValue(SKIN, ObjectSerializer<ThemeData>.SerializeObject(new ThemeData("Dark","")));

            // Stored as the text "False" so that bool.Parse can read it back.
            SetConfigValue(HD_MODE, "False");
        }
    }
}
