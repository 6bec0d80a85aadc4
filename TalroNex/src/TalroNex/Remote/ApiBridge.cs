using System;
using System.Linq;
using TelveTra.BusinessModel.Entities;
using TelveTra.Interops;

namespace TalroNex.Remote
{
    /// <summary>
    /// Carries the pipe server's commands into the main window, on the window's dispatcher. Values
    /// travel as text: numbers and flags as written by ToString, channels and lists serialized by
    /// ObjectSerializer as the event publisher sends them.
    /// </summary>
    public class ApiBridge
    {
        private MainWindow _window;

        public ApiBridge(MainWindow window)
        {
            _window = window;
        }

        public string Volume
        {
            get { return OnWindow(() => _window.ViewModel.Volume.ToString()); }
            set { OnWindow(() => _window.ViewModel.Volume = int.Parse(value)); }
        }

        /// <summary>
        /// Set favourites are stored in the settings file, which the window then reads again.
        /// </summary>
        public string Favourites
        {
            get { return OnWindow(() => ObjectSerializer<Channel[]>.SerializeObject(_window.ViewModel.Favourites)); }
            set
            {
                Channel[] favourites = ObjectSerializer<Channel[]>.DeserializeObject(value);
                OnWindow(() =>
                {
                    ConfigurationService.Instance().SetConfigValue(ConfigurationService.FAVOURITES, ObjectSerializer<Channel[]>.SerializeObject(favourites));
                    _window.ViewModel.ReloadSettings();
                });
            }
        }

        public string CurrentChannel
        {
            get { return OnWindow(() => ObjectSerializer<Channel>.SerializeObject(_window.ViewModel.CurrentChannel)); }
            set
            {
                Channel channel = ObjectSerializer<Channel>.DeserializeObject(value);
                OnWindow(() => _window.ChangeChannelRemotely(channel));
            }
        }

        public string SupportedChannels
        {
            get { return OnWindow(() => ObjectSerializer<Channel[]>.SerializeObject(_window.ViewModel.Channels.ToArray())); }
        }

        /// <summary>
        /// The receiver taken in the search, as it is stored.
        /// </summary>
        public string Receiver
        {
            get { return ConfigurationService.Instance().GetConfigValue(ConfigurationService.SELECTED_RECEIVER); }
        }

        public string Frameless
        {
            get { return OnWindow(() => _window.ViewModel.IsFrameless.ToString()); }
            set
            {
                bool frameless = bool.Parse(value);
                OnWindow(() =>
                {
                    if (frameless)
                    {
                        _window.SetFramelessMode(true);
                    }
                    else
                    {
                        _window.SetFramedMode(true);
                    }
                });
            }
        }

        public void Mute()
        {
            OnWindow(() => _window.Mute());
        }

        public void UnMute()
        {
            OnWindow(() => _window.UnMute());
        }

        /// <summary>
        /// Plays the current channel again and brings the window to the front, as after a stand-by.
        /// </summary>
        public void BringToFront()
        {
            OnWindow(() => _window.ChangeChannelRemotely(_window.ViewModel.CurrentChannel));
        }

        private T OnWindow<T>(Func<T> get)
        {
            return _window.Dispatcher.Invoke(get);
        }

        private void OnWindow(Action action)
        {
            _window.Dispatcher.Invoke(action);
        }
    }
}
