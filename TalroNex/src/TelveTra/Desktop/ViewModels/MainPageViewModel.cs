using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using TalroNex;
using TelveTra.BusinessModel.Entities;
using TelveTra.Interops;

namespace TelveTra.Desktop.ViewModels
{
    /// <summary>
    /// The main window's state: the values of the settings file, the channel list of the HD mode,
    /// and the window's frame. Volume and CurrentChannel are stored as they are set and, while
    /// remote control is on, sent to the event pipe.
    /// </summary>
    public class MainPageViewModel : INotifyPropertyChanged
    {
        private ConfigurationService _configService = ConfigurationService.Instance();

        private Collection<Channel> _channels;
        private Channel[] _favourites;
        private Channel _currentChannel;
        private int _volume;
        private int _menuAliveDuration;
        private bool _hdEnabled;
        private bool _isFrameless;
        private bool _isStartedByAPI;
        private WindowStyle _windowStyle;
        private ResizeMode _resizeMode;
        private WindowState _windowState;

        public event PropertyChangedEventHandler PropertyChanged;

        public MainPageViewModel()
        {
            ReloadSettings();
        }

        /// <summary>
        /// Reads the settings file again, for values that the settings dialog or the pipe changed.
        /// </summary>
        public void ReloadSettings()
        {
            string hdMode = _configService.GetConfigValue(ConfigurationService.HD_MODE);
            _hdEnabled = hdMode.Length > 0 && bool.Parse(hdMode);
            _channels = _hdEnabled ? ChannelFileManager.ReadAllChannels() : ChannelFileManager.ReadSDChannels();
            _volume = int.Parse(_configService.GetConfigValue(ConfigurationService.VOLUME));
            _menuAliveDuration = int.Parse(_configService.GetConfigValue(ConfigurationService.MENU_ALIVE_DURATION));
            _favourites = ObjectSerializer<Channel[]>.DeserializeObject(_configService.GetConfigValue(ConfigurationService.FAVOURITES));
            _currentChannel = ObjectSerializer<Channel>.DeserializeObject(_configService.GetConfigValue(ConfigurationService.CURRENT_CHANNEL));
            // An empty name tells the window that every property may have changed.
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// The channels that can be walked: all of them in HD mode, else the SD ones.
        /// </summary>
        public Collection<Channel> Channels
        {
            get { return _channels; }
        }

        public Channel[] Favourites
        {
            get { return _favourites; }
        }

        public bool HDEnabled
        {
            get { return _hdEnabled; }
        }

        public int MenuAliveDuration
        {
            get { return _menuAliveDuration; }
        }

        /// <summary>
        /// Read from the settings file on every call, so a receiver taken meanwhile is seen.
        /// </summary>
        public string StreamServerIP
        {
            get { return _configService.GetConfigValue(ConfigurationService.STREAM_SERVER_IP); }
        }

        /// <summary>
        /// The stream server's address, "/" and the current channel's SAT>IP request; the window
        /// puts the protocol in front.
        /// </summary>
        public string StreamUrl
        {
            get { return StreamServerIP + "/" + CurrentChannel.Request; }
        }

        public int Volume
        {
            get { return _volume; }
            set
            {
                int oldVolume = _volume;
                _volume = value;
                _configService.SetConfigValue(ConfigurationService.VOLUME, value.ToString());
                OnPropertyChanged("Volume");
                if (MainWindow.EventPublisher != null)
                {
                    MainWindow.EventPublisher.SendVolumeChangedEvent(oldVolume, value);
                }
            }
        }

        public Channel CurrentChannel
        {
            get { return _currentChannel; }
            set
            {
                Channel oldChannel = _currentChannel;
                _currentChannel = value;
                _configService.SetConfigValue(ConfigurationService.CURRENT_CHANNEL, ObjectSerializer<Channel>.SerializeObject(value));
                OnPropertyChanged("CurrentChannel");
                if (MainWindow.EventPublisher != null)
                {
                    MainWindow.EventPublisher.SendCurrentChannelChanged(oldChannel, value);
                }
            }
        }

        public bool IsStartedByAPI
        {
            get { return _isStartedByAPI; }
            set { _isStartedByAPI = value; OnPropertyChanged("IsStartedByAPI"); }
        }

        public bool IsFrameless
        {
            get { return _isFrameless; }
            set { _isFrameless = value; OnPropertyChanged("IsFrameless"); }
        }

        public WindowStyle WindowStyle
        {
            get { return _windowStyle; }
            set { _windowStyle = value; OnPropertyChanged("WindowStyle"); }
        }

        public ResizeMode ResizeMode
        {
            get { return _resizeMode; }
            set { _resizeMode = value; OnPropertyChanged("ResizeMode"); }
        }

        public WindowState WindowState
        {
            get { return _windowState; }
            set { _windowState = value; OnPropertyChanged("WindowState"); }
        }

        /// <summary>
        /// Null when no channel has that number.
        /// </summary>
        public Channel FindChannelByNumber(int number)
        {
            return _channels.FirstOrDefault(channel => channel.Number == number);
        }

        /// <summary>
        /// The channel after the current one, from the last back to the first; from a channel that
        /// is not in the list, the first.
        /// </summary>
        public Channel FindNextChannel()
        {
            int index = _channels.IndexOf(CurrentChannel);
            return _channels[(index + 1) % _channels.Count];
        }

        /// <summary>
        /// The channel before the current one, from the first back to the last; from a channel that
        /// is not in the list, the last.
        /// </summary>
        public Channel FindPreviousChannel()
        {
            int index = _channels.IndexOf(CurrentChannel);
            return _channels[index <= 0 ? _channels.Count - 1 : index - 1];
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
