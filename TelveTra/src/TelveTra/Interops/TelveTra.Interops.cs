/*
 * Loads channel entries from an XML resource embedded in the running assembly and keeps user
 * settings in an app-settings style configuration file under the user's application data folder.
 * ConfigurationService is obtained through Instance(). On first construction it creates the folder
 * and a starting settings file if the file is missing, then seeds defaults by serializing channels
 * read through ChannelFileManager. GetConfigValue and SetConfigValue reopen the mapped
 * configuration file on every call, so no parsed configuration is kept in memory between calls.
 * The event argument classes carry old and new values for channel, favourites and volume changes.
 */
using App.Resources;
using TelveTra.BusinessModel.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Reflection;
using TelveTra.Interops.Exceptions;
using TelveTra.Interops.EventArgs;
using System.Text;

namespace TelveTra.Interops
{
    public static class ChannelFileManager
    {
        /// <summary>
        /// Reads the channels from the embedded Xml file without the request channel.
        /// </summary>
        /// <returns>Collection of channels as sd-channels.</returns>
        public static Collection<Channel> ReadSDChannels()
        {
            // Filtering happens on a List copy because Collection<T> has no RemoveAll. The
            // remaining channels keep their document order, so callers that take the first few get
            // the first non-request entries.
            Collection<Channel> result = ReadChannelsFromReadFile();
            List<Channel> list = result.ToList();
            list.RemoveAll(IsRequestFileChannel);
            result = new Collection<Channel>(list);
            return result;
        }

        /// <summary>
        /// Reads all channels from the embedded Xml file.
        /// </summary>
        /// <returns>Collection of channels.</returns>
        public static Collection<Channel> ReadAllChannels()
        {
            return ReadChannelsFromReadFile();
        }

        /// <summary>
        /// Each call reopens the manifest resource stream and reparses the whole document, with
        /// nothing cached. Channels come from every descendant element with the looked-up name at
        /// any depth, in document order.
        /// </summary>
        private static Collection<Channel> ReadChannelsFromReadFile()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // If no resource has this name, GetManifestResourceStream returns null and the
            // StreamReader constructor throws ArgumentNullException.
            using (Stream stream = assembly.GetManifestResourceStream(StringTable.Lookup(8077)))
                using (StreamReader reader = new StreamReader(stream))
                {
                XDocument xDocument = XDocument.Load(reader);
                var channels =
                    from    c in xDocument.Descendants(StringTable.Lookup(8107))
                    select  new Channel
                            {
                                // The explicit int conversion throws when the attribute is missing
                                // or is not an integer. The string casts of the child elements
                                // instead yield null when an element is absent.
                                Number  = (int)   c.Attribute(StringTable.Lookup(8140)),
                                Name    = (string)c.Element(StringTable.Lookup(8153)),
                                Request = (string)c.Element(StringTable.Lookup(8148))
                            };
                return new Collection<Channel>(channels.ToList());
            }
        }

        /// <summary>
        /// This matches on a substring, not on equality. A channel whose Request is null makes
        /// Contains throw NullReferenceException.
        /// </summary>
        private static bool IsRequestFileChannel(Channel channel)
        {
            bool result = channel.Request.Contains(StringTable.Lookup(8099));
            return result;
        }
    }

    public class ConfigurationService
    {
        public static ConfigurationService Instance()
        {
            // The instance is created lazily on the first call and reused afterwards, so the first
            // caller bears the cost of creating the file and seeding defaults.
            if (instance == null)
            {
                instance = new ConfigurationService();
            }

            return instance;
        } 

        #region private
        private ConfigurationService()
        {
            // No separator is inserted between the application data folder, settingsDirectory and
            // settingsFileName, so any separators must come from those looked-up strings.
            string settingsFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + settingsDirectory;
            settingsFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + settingsDirectory + settingsFileName;

            // Setup runs only when the file is missing. An existing file is left as it is and gets
            // no defaults, even if some keys are absent.
            if (!File.Exists(settingsFile))
            {
                if (!Directory.Exists(settingsFolder))
                {
                    Directory.CreateDirectory(settingsFolder);
                }

                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine(StringTable.Lookup(8133));
                stringBuilder.AppendLine(StringTable.Lookup(7965));
                stringBuilder.AppendLine(StringTable.Lookup(7948));
                
                // The starting content is written before setDefaults, so
                // OpenMappedExeConfiguration has a file to load and save into.
                File.WriteAllText(settingsFile, stringBuilder.ToString());

                setDefaults();
            }
        }

        /// <summary>
        /// A null key and a key absent from appSettings both yield an empty string, so callers
        /// cannot tell a missing setting from one stored empty.
        /// </summary>
        public string GetConfigValue(string key)
        {
            ExeConfigurationFileMap map;
            Configuration config;

            string value = "";

            if (key != null)
            {
                map = new ExeConfigurationFileMap();
                map.ExeConfigFilename = settingsFile;
                config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);

                if (config.AppSettings.Settings[key] != null)
                {
                    value = config.AppSettings.Settings[key].Value;
                }
                else
                {
                    value = "";
                }
            }
            else
            {
                value = "";
            }

            return value;
        }

        /// <summary>
        /// This updates the entry if the key exists, otherwise adds it, and then saves only
        /// modified sections. A null key is ignored without error. Each call loads and saves the
        /// file separately, so setDefaults performs five such cycles.
        /// </summary>
        public void SetConfigValue(string key, string value)
        {
            ExeConfigurationFileMap map;
            Configuration config;

            if (key != null)
            {
                map = new ExeConfigurationFileMap();
                map.ExeConfigFilename = settingsFile;
                config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                if (config.AppSettings.Settings.AllKeys.Contains(key))
                {
                    config.AppSettings.Settings[key].Value = value;
                }
                else
                {
                    config.AppSettings.Settings.Add(key, value);
                }

                config.Save(ConfigurationSaveMode.Modified);
            }
        }

        /// <summary>
        /// Favourites become the XML-serialized first 13 non-request channels, or fewer if the
        /// resource holds fewer. The current channel is the first non-request channel.
        /// ReadSDChannels runs twice, reparsing the resource each time. First() throws
        /// InvalidOperationException if no non-request channel exists, which stops the constructor
        /// after the file was already written.
        /// </summary>
        private void setDefaults()
        {
            this.SetConfigValue(FAVOURITES, XmlConverter<Channel[]>.Serialize(ChannelFileManager.ReadSDChannels().Take(13).ToArray()));
            this.SetConfigValue(MENU_ALIVE_DURATION, StringTable.Lookup(7996));
            this.SetConfigValue(VOLUME, StringTable.Lookup(7998));
            this.SetConfigValue(SKIN, XmlConverter<ThemeData>.Serialize(new ThemeData(StringTable.Lookup(7995), "")));
            this.SetConfigValue(CURRENT_CHANNEL, XmlConverter<Channel>.Serialize(ChannelFileManager.ReadSDChannels().First()));
        }
        #endregion

        /// <summary>
        /// These static fields are initialized from StringTable before Instance() first runs, so
        /// the constructor can already use settingsDirectory and settingsFileName. The public ones
        /// are the appSettings keys passed to GetConfigValue and SetConfigValue.
        /// </summary>
        private static readonly string settingsDirectory = StringTable.Lookup(7990);
        private static readonly string settingsFileName = StringTable.Lookup(8019);
        public static readonly string MENU_ALIVE_DURATION = StringTable.Lookup(8032);
        public static readonly string FAVOURITES = StringTable.Lookup(4242); 
        public static readonly string CURRENT_CHANNEL = StringTable.Lookup(7970);
        public static readonly string VOLUME = StringTable.Lookup(8043);
        /// <summary>
        /// STREAM_SERVER_IP, QUICK_LINK and SELECTED_RECEIVER are not seeded by setDefaults, so
        /// until they are set they read back as empty strings.
        /// </summary>
        public static readonly string STREAM_SERVER_IP = StringTable.Lookup(4231);
        public static readonly string QUICK_LINK = StringTable.Lookup(7976);
        public static readonly string SELECTED_RECEIVER = StringTable.Lookup(8061);
        public static readonly string SKIN = StringTable.Lookup(8044); 
        private static ConfigurationService instance;
        private string settingsFile;
    }
}

namespace TelveTra.Interops.EventArgs
{
    /// <summary>
    /// Carries the channel before and after a current-channel change. Both properties remain
    /// settable after construction.
    /// </summary>
    public class CurrentChannelChangedEventArgs : System.EventArgs
    {
        public Channel OldCurrentChannel { get { return oldCurrentChannel; } set { oldCurrentChannel = value; } }
        public Channel NewCurrentChannel { get { return newCurrentChannel; } set { newCurrentChannel = value; } }

        private Channel oldCurrentChannel;
        private Channel newCurrentChannel;

        public CurrentChannelChangedEventArgs(Channel oldCurrentChannel, Channel newCurrentChannel)
        {
            OldCurrentChannel = oldCurrentChannel;
            NewCurrentChannel = newCurrentChannel;
        }
    }

    /// <summary>
    /// The arrays are stored by reference exactly as passed; no copy is made.
    /// </summary>
    public class FavouritesChangedEventArgs : System.EventArgs
    {
        public Channel[] OldFavourites { get { return oldFavourites; } set { oldFavourites = value; } }
        public Channel[] NewFavourites { get { return newFavourites; } set { newFavourites = value; } }

        private Channel[] oldFavourites;
        private Channel[] newFavourites;

        public FavouritesChangedEventArgs(Channel[] oldFavourites, Channel[] newFavourites)
        {
            OldFavourites = oldFavourites;
            NewFavourites = newFavourites;
        }
    }

    /// <summary>
    /// Volume levels before and after a change, as plain integers with no range check.
    /// </summary>
    public class VolumeChangedEventArgs : System.EventArgs
    {
        public int OldValue { get { return oldValue; } set { oldValue = value; } }
        public int NewValue { get { return newValue; } set { newValue = value; } }

        private int oldValue;
        private int newValue;

        public VolumeChangedEventArgs(int oldValue, int newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
namespace TelveTra.Interops.Exceptions
{
    /// <summary>
    /// Empty exception types with only the default constructor, so they carry no custom message or
    /// data.
    /// </summary>
    public class ApplicationNotRunningException  : System.Exception { }
    public class ApplicationNotInstalledException : System.Exception { }
}
