/*
 * Holds the values the settings dialog binds to, each setter storing its value and then raising
 * PropertyChanged through one shared helper with the property's name. Setters never compare old
 * and new values, so every assignment notifies, and nothing here loads or saves anything.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using TelveTra.BusinessModel.Entities;

namespace TelveTra.Desktop.ViewModels
{
    /// <summary>
    /// What the settings dialog shows and edits; the dialog itself reads and stores the settings.
    /// </summary>
    public class SettingsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Items added to or removed from this collection are announced by the collection itself,
        /// and PropertyChanged fires only when the whole collection is replaced.
        /// </summary>
        private ObservableCollection<Channel> _channels;
        /// <summary>
        /// An array raises nothing when one of its slots is reassigned, so a changed favourite
        /// reaches bindings only if a new array is set through the property.
        /// </summary>
        private Channel[] _favourites;
        private Channel _selectedChannel;
        private int _menuAliveDuration;
        private int _volume;
        private Receiver _selectedReceiver;
        private string _quickLink;
        private bool _isHDEnabled;
        private bool _isStartedByAPI;

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<Channel> Channels
        {
            get { return _channels; }
            set { _channels = value; OnPropertyChanged("Channels"); }
        }

        /// <summary>
        /// The favourite slots in order; slot n is index n - 1.
        /// </summary>
        public Channel[] Favourites
        {
            get { return _favourites; }
            set { _favourites = value; OnPropertyChanged("Favourites"); }
        }

        public Channel SelectedChannel
        {
            get { return _selectedChannel; }
            set { _selectedChannel = value; OnPropertyChanged("SelectedChannel"); }
        }

        public int MenuAliveDuration
        {
            get { return _menuAliveDuration; }
            set { _menuAliveDuration = value; OnPropertyChanged("MenuAliveDuration"); }
        }

        public int Volume
        {
            get { return _volume; }
            set { _volume = value; OnPropertyChanged("Volume"); }
        }

        public Receiver SelectedReceiver
        {
            get { return _selectedReceiver; }
            set { _selectedReceiver = value; OnPropertyChanged("SelectedReceiver"); }
        }

        public string QuickLink
        {
            get { return _quickLink; }
            set { _quickLink = value; OnPropertyChanged("QuickLink"); }
        }

        public bool IsHDEnabled
        {
            get { return _isHDEnabled; }
            set { _isHDEnabled = value; OnPropertyChanged("IsHDEnabled"); }
        }

        public bool IsStartedByAPI
        {
            get { return _isStartedByAPI; }
            set { _isStartedByAPI = value; OnPropertyChanged("IsStartedByAPI"); }
        }

        /// <summary>
        /// Each caller passes its name as a string literal, which must match the property's name
        /// exactly or bindings listening for it will not refresh.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            // Without subscribers the event is null and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
