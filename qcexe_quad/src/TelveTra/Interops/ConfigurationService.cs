namespace TelveTra.Interops
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using App.Resources;
    using TelveTra.BusinessModel.Entities;

    /// <summary>
    /// Manages and accesses the client configuration xml.
    /// </summary>
    public class ConfigurationService
    {
        #region Fields

        /// <summary>
        /// Constant for the path segment.
        /// </summary>
        private static readonly string PathSegment = @"\PEA TV\";

        /// <summary>
        /// Constant for the file name.
        /// </summary>
        private static readonly string FileName = "configuration.xml";

        /// <summary>
        /// Constant for the miliseconds a menu should be active.
        /// </summary>
        public static readonly string MENU_ALIVE_DURATION = "MenuAliveDuration";

        /// <summary>
        /// Constant for the favourites key in the configuration file.
        /// </summary>
        public static readonly string FAVOURITES = "Favourites";

        /// <summary>
        /// Constant for the current channel key in the configuration file.
        /// </summary>
        public static readonly string CURRENT_CHANNEL = "CurrentChannel";

        /// <summary>
        /// Constant for the volume key in the configuration file.
        /// </summary>
        public static readonly string VOLUME = "Volume";

        /// <summary>
        /// Constant for the stream server ip key in the config file.
        /// </summary>
        public static readonly string STREAM_SERVER_IP = "Stream_Server_IP";

        /// <summary>
        /// Constant for the quick links key in the config file.
        /// </summary>
        public static readonly string QUICK_LINK = "Quick_Links";

        /// <summary>
        /// Constant for the selected service key in the config file.
        /// </summary>
        public static readonly string SELECTED_RECEIVER = "Selected_Receiver";

        /// <summary>
        /// Constant for the skin.
        /// </summary>
        public static readonly string SKIN = "Skin";

        /// <summary>
        /// The configuration service.
        /// </summary>
        private static ConfigurationService configurationService;

        /// <summary>
        /// The path to the configuration file.
        /// </summary>
        private string path;
        #endregion

        #region Methods

        #region Public Static Methods

        /// <summary>
        /// Gets an instance of the configuration service.
        /// </summary>
        /// <returns>An instance.</returns>
        public static ConfigurationService Instance()
        {
            // Lazy creation without a lock, so two threads calling this at once could each build
            // an instance and each write the default file.
            if (configurationService == null)
            {
                configurationService = new ConfigurationService();
            }

            return configurationService;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Prevents a default instance of the <see cref="ConfigurationService" /> class from being created.
        /// </summary>
        private ConfigurationService()
        {
            var appdataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var appDataDirectory = appdataPath + PathSegment;
            // The path is the roaming application data folder plus the fixed segment and file
            // name, so every run of the same user shares one file.
            this.path = @Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + PathSegment + FileName;
            // Defaults are written only when the file is missing; an existing file, even an empty
            // or partial one, is left as it is.
            if (!System.IO.File.Exists(this.path))
            {
                // The directory must exist before WriteAllText, which does not create folders.
                System.IO.Directory.CreateDirectory(appDataDirectory);
                var xml = new System.Text.StringBuilder();
                xml.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                xml.AppendLine("<configuration>");
                xml.AppendLine("</configuration>");
                // An empty configuration root is written first because the mapped configuration
                // needs a readable file to add appSettings to.
                System.IO.File.WriteAllText(this.path, xml.ToString());
                this.SetXmlConfigValue();
            }
        }
        #endregion

        #region Configuration

        /// <summary>
        /// Gets the value of a configuration key.
        /// </summary>
        /// <param name="key">The configuration key.</param>
        /// <returns>The configuration field value.</returns>
        public string GetConfigValue(string key)
        {
            if (key != null)
            {
                // The file is opened again on every read, so changes saved by another instance or
                // process are picked up at the cost of parsing each time.
                ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
                fileMap.ExeConfigFilename = this.path;
                System.Configuration.Configuration config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);

                var result = string.Empty;
                // A missing key gives an empty string rather than null, so callers cannot tell an
                // absent key from an empty value.
                if (config.AppSettings.Settings[key] != null)
                {
                    result = config.AppSettings.Settings[key].Value;
                }

                return result;
            }

            return string.Empty;
        }

        /// <summary>
        /// Sets the value of the configuration file.
        /// </summary>
        /// <param name="key">The configuration key.</param>
        /// <param name="value">The configuration value.</param>
        public void SetConfigValue(string key, string value)
        {
            if (key != null)
            {
                ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
                fileMap.ExeConfigFilename = this.path;
                System.Configuration.Configuration config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                // Add would throw on an existing key, hence the check that updates in place
                // instead.
                if (config.AppSettings.Settings.AllKeys.Contains(key))
                {
                    config.AppSettings.Settings[key].Value = value;
                }
                else
                {
                    config.AppSettings.Settings.Add(key, value);
                }

                // Modified mode writes only the changed sections back to the shared file.
                config.Save(ConfigurationSaveMode.Modified);
            }
        }

        /// <summary>
        /// Sets the configuration value used in the xml file.
        /// </summary>
        private void SetXmlConfigValue()
        {
            this.SetConfigValue(MENU_ALIVE_DURATION, ResourceStrings.LookupString(20286));
            this.SetConfigValue(VOLUME, "50");
            // The default favourites are the first ten SD channels in file order, or fewer if the
            // list is shorter.
            this.SetConfigValue(FAVOURITES, XmlConverter<Channel[]>.Serialize(ChannelFileManager.ReadSDChannels().Take(10).ToArray()));
            this.SetConfigValue(SKIN, XmlConverter<ThemeData>.Serialize(new ThemeData("Standard", string.Empty)));
            // First throws when no SD channel exists, which would stop the constructor after the
            // earlier defaults were already saved.
            this.SetConfigValue(CURRENT_CHANNEL, XmlConverter<Channel>.Serialize(ChannelFileManager.ReadSDChannels().First()));
        }
        #endregion

        #endregion
    }
}
