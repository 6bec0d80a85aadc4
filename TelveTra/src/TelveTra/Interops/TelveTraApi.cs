/*
 * Wraps an installed external TV application behind one object: it finds the application through
 * the registry and starts it with a command-line built from the startup options. Once the
 * application runs, it reads and changes the volume, channel and window state over a pipe client.
 * The constructor must succeed first, because it checks the installation, creates the option
 * dictionary that StartTV reads and subscribes to the event server. Events from that server are
 * caught by sender-taking handlers and raised again with this object as sender. Favourites live in
 * the configuration service, not in the running application.
 */
using Microsoft.Win32;
using TelveTra.Interops.EventArgs;
using TelveTra.Interops.Remote;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;

using App.Resources;
using TelveTra.BusinessModel.Entities;
using System.Collections.Generic;

namespace TelveTra.Interops
{
    [Serializable]
    public class TelveTraApi
    {
        /// <summary>
        /// AddStartupOption stores each member by its name from ToString, such as "Volume" or
        /// "CurrentChannel", not by its number.
        /// </summary>
        public enum StartupOptions : int
        {
            License = 0,
            Remoteable = 1,
            Volume = 2,
            Frameless = 3,
            Mute = 4,
            CurrentChannel = 5
        }
    
        public event EventHandler<VolumeChangedEventArgs> VolumeChanged;
        public event EventHandler<CurrentChannelChangedEventArgs> CurrentChannelChanged;
        public event EventHandler<FavouritesChangedEventArgs> FavouritesChanged;
        public event EventHandler Muted;
        public event EventHandler UnMuted;
        public event EventHandler ApplicationStarted;

        private static readonly string APPLICATION_DIRECTORY = "QCTVPro";
        private static readonly string APPLICATION_FILENAME = "QCTVPro.exe";
        private static readonly string APPLICATION_PROCESS_NAME = "QCTVPro";
        private static readonly string LOGO_DIRECTORY = "QCTVProLogo";
        private static readonly string FOLDER_SEPARATOR = @"\";

        /// <summary>
        /// Key of the one option the constructor always adds, so the option dictionary is never
        /// empty when StartTV joins it.
        /// </summary>
        private static readonly string STARTUP_OPTION_REMOTE = "remote";

        private static readonly string KEY_VALUE_SEPARATOR = ":";
        private static readonly string OPTION_SEPARATOR = ";";

        private PipeClient _apiClient = null;
        private ApiEventServer _eventServer = null;
        private Dictionary<string, string> _startupOptions = null;
        private Process _applicationProcess = null;
        private string _licenseCode = null;

        public string LicenseCode { get => _licenseCode; set => _licenseCode = value; }
        /// <summary>
        /// Each read sends a query over the pipe and deserializes a fresh Receiver; nothing is
        /// cached.
        /// </summary>
        public Receiver Receiver => XmlConverter<Receiver>.Deserialize(_apiClient.Query(StringTable.Lookup(4330)));
        public Channel[] SupportedChannels
        { 
            get
            {
                // A null or empty reply yields null rather than an empty array, so callers must
                // check for null.
                string supportedChannels = _apiClient.Query(StringTable.Lookup(4125));

                if (!string.IsNullOrEmpty(supportedChannels))
                {
                    // Channels are sorted by Name before returning, so callers get them
                    // alphabetically whatever order the pipe reply uses.
                    return XmlConverter<Channel[]>.Deserialize(supportedChannels).OrderBy(channel => channel.Name).ToArray();
                }
                else
                {
                    return null;
                }
            }
        }
        public Channel[] FavouriteChannels
        { 
            // Favourites are kept as serialized XML in the configuration service, so they can be
            // read while the TV application is stopped.
            get => XmlConverter<Channel[]>.Deserialize(ConfigurationService.Instance().GetConfigValue(ConfigurationService.FAVOURITES)); 
            set 
            { 
                // The old list is read before writing, and the new list is read back after it, so
                // the event carries what the store returns rather than the caller's array.
                Channel[] oldValue = FavouriteChannels;

                ConfigurationService.Instance().SetConfigValue(ConfigurationService.FAVOURITES, XmlConverter<Channel[]>.Serialize(value));

                Channel[] newValue = FavouriteChannels;

                FavouritesChangedEventArgs eventArgs = new FavouritesChangedEventArgs(oldValue, newValue);

                // This raises the event locally; the event server can raise FavouritesChanged on
                // its own as well.
                OnFavouritesChanged(eventArgs);
            }
        }
        public Channel CurrentChannel
        { 
            get => XmlConverter<Channel>.Deserialize(_apiClient.Query(StringTable.Lookup(7970))); 
            set {
                // If the application is running, the channel is switched live. Otherwise the
                // channel number becomes a startup option and the application is launched on that
                // channel.
                if (IsTVStarted)
                {
                    _apiClient.SendCommand(StringTable.Lookup(7970), XmlConverter<Channel>.Serialize(value));
                }
                else
                {
                    AddStartupOption(TelveTraApi.StartupOptions.CurrentChannel, value.Number.ToString());

                    StartTV();
                }
            }
        }
        /// <summary>
        /// Int32.Parse throws if the pipe reply is null or not a number; the setter sends the
        /// number as decimal text.
        /// </summary>
        public int Volume { get => Int32.Parse(_apiClient.Query(StringTable.Lookup(8043))); set => _apiClient.SendCommand(StringTable.Lookup(8043), value.ToString()); }
        /// <summary>
        /// The setter sends "True" or "False", which Boolean.Parse reads back without regard to
        /// case.
        /// </summary>
        public bool Frameless { get => Boolean.Parse(_apiClient.Query(StringTable.Lookup(4111))); set => _apiClient.SendCommand(StringTable.Lookup(4111), value.ToString()); }
        public string InstallLocation
        {
            get
            {
                // The installation check comes first, so the registry key below is expected to
                // exist when it is opened.
                if (IsTVApplicationInstalled())
                {
                    string result = null;

                    // On a 64-bit OS the key is read under Wow6432Node, the 32-bit view of the
                    // registry. The default (unnamed) value holds the folder.
                    switch (Environment.Is64BitOperatingSystem)
                    {
                        case true:
                            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\PEARICH AUDIO-VISUAL\QCTV Pro"))
                            {
                                result = key.GetValue("").ToString();
                            }
                            break;

                        case false:
                            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\PEARICH AUDIO-VISUAL\QCTV Pro"))
                            {
                                result = key.GetValue("").ToString();
                            }
                            break;
                    }

                    return result;
                }
                else
                {
                    return null;
                }
            }
        }
        public bool IsTVApplicationInstalled()
        {
            RegistryKey key = null;

            switch (Environment.Is64BitOperatingSystem)
            {
                case true:
                    key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\PEARICH AUDIO-VISUAL\QCTV Pro");
                    break;

                case false:
                    key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\PEARICH AUDIO-VISUAL\QCTV Pro");
                    break;
            }

            // The key is only needed to test that it exists, so it is closed at once.
            bool result = key != null;
            if (result)
            {
                key.Close();
            }

            return result;
        }
        /// <summary>
        /// True if any process has the application's process name, whether or not this object
        /// started it.
        /// </summary>
        public bool IsTVStarted => IsStartedTVApplication();

        public TelveTraApi()
        {
            // The constructor throws before any pipe or event server is created, so a missing
            // installation leaves no connections open.
            Console.WriteLine(StringTable.Lookup(4183));

            if (!IsTVApplicationInstalled())
            {
                throw new InvalidOperationException(StringTable.Lookup(4166));
            }

            _startupOptions = new Dictionary<string, string>();

            _apiClient = new PipeClient();

            _startupOptions.Add(STARTUP_OPTION_REMOTE, StringTable.Lookup(6440));

            SubscribeToServerEvents();
        }
    
        /// <summary>
        /// Builds CommonApplicationData\app dir\logo dir\name.png, with spaces in the name made
        /// underscores and all lower case. A channel named "News 24" maps to news_24.png. Returns
        /// null if the file is missing, and the caller owns the returned Image.
        /// </summary>
        public Image GetChannelLogo(Channel channel)
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)).Append(FOLDER_SEPARATOR);

            stringBuilder.Append(APPLICATION_DIRECTORY).Append(FOLDER_SEPARATOR);

            stringBuilder.Append(LOGO_DIRECTORY).Append(FOLDER_SEPARATOR);

            stringBuilder.Append(channel.Name.Replace(" ", "_").ToLower()).Append(".png");
        
            if(!File.Exists(stringBuilder.ToString()))
            {
                return null;
            }

            Image result = Image.FromFile(stringBuilder.ToString());

            return result;
        }

        private bool IsStartedTVApplication()
        {
            List<Process> applicationProcess = Process.GetProcessesByName(APPLICATION_PROCESS_NAME).ToList();

            bool result = applicationProcess.Count > 0;

            return result;
        }

        private void SubscribeToServerEvents()
        {
            // A new event server is created and wired each time this runs. The constructor calls
            // it once, so each instance listens on its own server.
            _eventServer = new ApiEventServer();
        
            _eventServer.VolumeChanged += OnVolumeChanged;
            _eventServer.CurrentChannelChanged += OnCurrentChannelChanged;
            _eventServer.FavouritesChanged += OnFavouritesChanged;
            _eventServer.Muted += OnMuted;
            _eventServer.UnMuted += OnUnMuted;
            _eventServer.ApplicationStarted += OnApplicationStarted;
        }
   
        public void StartTV() 
        {
            // The install folder and the file name are joined directly, with nothing added between
            // them.
            ProcessStartInfo processStartInfo = new ProcessStartInfo(InstallLocation + APPLICATION_FILENAME);
            StringBuilder applicationArguments = new StringBuilder();

            foreach (KeyValuePair<string, string> startupOption in _startupOptions)
            {
                // Options become key:value pairs, each followed by a semicolon. With options
                // "remote" and CurrentChannel set to 5, this gives remote:…;CurrentChannel:5;
                // before the trim.
                applicationArguments.Append(startupOption.Key).Append(KEY_VALUE_SEPARATOR).Append(startupOption.Value).Append(OPTION_SEPARATOR);
            }

            // Drops the trailing semicolon. The dictionary always holds the "remote" entry, so
            // there is at least one character to remove.
            applicationArguments = applicationArguments.Remove(applicationArguments.Length - 1, 1);

            processStartInfo.Arguments = applicationArguments.ToString();

            _applicationProcess = Process.Start(processStartInfo);
        }
  
        public void StopTV()
        {
            List<Process> applicationProcess = Process.GetProcessesByName(APPLICATION_PROCESS_NAME).ToList();

            if (applicationProcess.Count > 0)
            {
                foreach (Process process in applicationProcess)
                {
                    // CloseMainWindow only asks each window to close and does not wait. A process
                    // with no main window stays running.
                    process.CloseMainWindow();
                }
            }
        }

        /// <summary>
        /// Mute, UnMute and ShowApplication each send one parameterless pipe command and read no
        /// reply.
        /// </summary>
        public void Mute()
        {
            _apiClient.SendDefault();
        }
        
        public void UnMute()
        {
            _apiClient.SendStatus();
        }

        public void ShowApplication()
        {
            _apiClient.SendReset();
        }

        public void AddStartupOption(StartupOptions key, string value)
        {
            // A later call with the same key overwrites the earlier value, so only the newest
            // value reaches the next StartTV.
            if (!_startupOptions.ContainsKey(key.ToString()))
            {
                _startupOptions.Add(key.ToString(), value);
            }
            else
            {
                _startupOptions[key.ToString()] = value;
            }
        }
   
        /// <summary>
        /// These parameterless-sender overloads raise the public events with this object as sender.
        /// Nothing happens if no handler is attached.
        /// </summary>
        private void OnVolumeChanged(VolumeChangedEventArgs eventArgs)
        {
            if (VolumeChanged != null)
            {
                VolumeChanged(this, eventArgs);
            }
        }

        private void OnCurrentChannelChanged(CurrentChannelChangedEventArgs eventArgs)
        {
            if (CurrentChannelChanged != null)
            {
                CurrentChannelChanged(this, eventArgs);
            }
        }

        private void OnFavouritesChanged(FavouritesChangedEventArgs eventArgs)
        {
            if (FavouritesChanged != null)
            {
                FavouritesChanged(this, eventArgs);
            }
        }
    
        private void OnMuted()
        {
            if (Muted != null)
            {
                Muted(this, new System.EventArgs());
            }
        }

        private void OnUnMuted()
        {
            if (UnMuted != null)
            {
                UnMuted(this, new System.EventArgs());
            }
        }

        private void OnApplicationStarted()
        {
            if (ApplicationStarted != null)
            {
                ApplicationStarted(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// These overloads match the event server's handler signatures. They discard the server's
        /// sender so subscribers always see this object.
        /// </summary>
        private void OnVolumeChanged(object o, VolumeChangedEventArgs eventArgs)
        {
            OnVolumeChanged(eventArgs);
        }

        private void OnCurrentChannelChanged(object o, CurrentChannelChangedEventArgs eventArgs)
        {
            OnCurrentChannelChanged(eventArgs);
        }

        private void OnFavouritesChanged(object o, FavouritesChangedEventArgs eventArgs)
        {
            OnFavouritesChanged(eventArgs);
        }

        private void OnMuted(object o, System.EventArgs eventArgs)
        {
            OnMuted();
        }

        private void OnUnMuted(object o, System.EventArgs eventArgs)
        {
            OnUnMuted();
        }

        private void OnApplicationStarted(object o, System.EventArgs eventArgs)
        {
            OnApplicationStarted();
        }
    }
}
