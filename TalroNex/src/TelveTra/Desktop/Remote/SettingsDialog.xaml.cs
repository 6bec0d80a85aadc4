/*
 * Loads the channel list and the stored settings into a view model, lets the user fill favourite
 * slots and pick a program file, and writes the result back to the configuration service on Save.
 * A channel reaches a favourite slot in one of two ways: pressing a numbered slot button while a
 * channel is selected, or selecting a slot in the favourites list and then a channel. Both paths
 * change the view model's favourites array in place and rebuild the favourites list, whose
 * selection is tracked in _selectedFavouriteIndex. Closing without Save leaves the stored
 * configuration untouched.
 */
using TelveTra.BusinessModel.Entities;
using TelveTra.Interops;
using TelveTra.Desktop.ViewModels;
using TalroNex;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using log4net;
using Microsoft.Win32;

namespace TelveTra.Desktop.Remote
{
    /// <summary>
    /// Interaktionslogik für SettingsDialog.xaml
    /// </summary>
    public partial class SettingsDialog : Window
    {
        /// <summary>
        /// Obtained once at construction; FillViewModel and Save both read and write through this
        /// same instance.
        /// </summary>
        private ConfigurationService _configService = ConfigurationService.Instance();
        private SettingsViewModel _viewModel;
        /// <summary>
        /// 0-based index of the selected favourite slot, or -1 for none; set only by
        /// listFavourites_SelectionChanged and read when a channel is picked.
        /// </summary>
        private int _selectedFavouriteIndex = -1;

        /// <summary>
        /// The channel list depends on isHDEnabled, so it must be set before FillViewModel runs.
        /// </summary>
        public SettingsDialog(bool startedByAPI, bool isHDEnabled)
        {
            InitializeComponent();
            _viewModel = new SettingsViewModel();
            _viewModel.IsHDEnabled = isHDEnabled;
            _viewModel.IsStartedByAPI = startedByAPI;
            FillViewModel();
            // Must run after FillViewModel, because it reads the length and names of the
            // deserialized Favourites array.
            FillFavouriteList();
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// One item a favourite slot, whose Tag is the 1-based slot; the selected slot stays selected.
        /// </summary>
        private void FillFavouriteList()
        {
            // Clearing the items fires listFavourites_SelectionChanged with no selection, which
            // resets _selectedFavouriteIndex to -1, so the index is saved first.
            int selectedIndex = _selectedFavouriteIndex;
            listFavourites.Items.Clear();
            for (int slot = 1; slot <= _viewModel.Favourites.Length; slot++)
            {
                listFavourites.Items.Add(new ListBoxItem() { Content = slot + ". " + _viewModel.Favourites[slot - 1].Name, Tag = slot });
            }
            // Restoring the selection fires the handler again and recomputes the index from the
            // item's Tag: with slot 3 selected, the index goes 2, then -1 on Clear, then back to 2
            // here.
            listFavourites.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// This method fills the ViewModel with application properties/settings
        /// </summary>
        private void FillViewModel()
        {
            // With HD enabled all channels are listed, otherwise only SD channels; both are sorted
            // by name.
            if (_viewModel.IsHDEnabled)
            {
                _viewModel.Channels = new System.Collections.ObjectModel.ObservableCollection<Channel>(ChannelFileManager.ReadAllChannels().OrderBy(x => x.Name));
            }
            else
            {
                _viewModel.Channels = new System.Collections.ObjectModel.ObservableCollection<Channel>(ChannelFileManager.ReadSDChannels().OrderBy(x => x.Name));
            }
            // The stored array's length sets how many favourite slots the list and the slot
            // buttons can address.
            _viewModel.Favourites = ObjectSerializer<Channel[]>.DeserializeObject(_configService.GetConfigValue(ConfigurationService.FAVOURITES));
            // int.Parse throws if the stored menu duration or volume is missing or not a number.
            _viewModel.MenuAliveDuration = int.Parse(_configService.GetConfigValue(ConfigurationService.MENU_ALIVE_DURATION));
            _viewModel.Volume = int.Parse(_configService.GetConfigValue(ConfigurationService.VOLUME));
            _viewModel.SelectedReceiver = ObjectSerializer<Receiver>.DeserializeObject(_configService.GetConfigValue(ConfigurationService.SELECTED_RECEIVER));
            _viewModel.QuickLink = _configService.GetConfigValue(ConfigurationService.QUICK_LINK);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
           Save();
        }

        private void btnSave_TouchDown(object sender, TouchEventArgs e)
        {
            FrameworkElement s = sender as FrameworkElement;
            if (s == null)
            {
                return;
            }
            s.CaptureTouch(e.TouchDevice);
            e.Handled = true;
        }

        private void btnSave_TouchUp(object sender, TouchEventArgs e)
        {
            FrameworkElement s = sender as FrameworkElement;
            if (s == null)
            {
                return;
            }

            TouchPoint tp = e.GetTouchPoint(s);
            Rect b = new Rect(new Point(0, 0), s.RenderSize);
            if (b.Contains(tp.Position))
            {
                Save();
            }
            s.ReleaseTouchCapture(e.TouchDevice);
            e.Handled = true;
        }

        /// <summary>
        /// Favourites, menu duration and quick link are written in turn, and the dialog closes only
        /// after all of them.
        /// </summary>
        private void Save()
        {
            // The stored favourites are read before they are overwritten, so the change event can
            // carry both the old and the new lists.
            Channel[] oldFavourites = ObjectSerializer<Channel[]>.DeserializeObject(_configService.GetConfigValue(ConfigurationService.FAVOURITES));
            _configService.SetConfigValue(ConfigurationService.FAVOURITES, ObjectSerializer<Channel[]>.SerializeObject(_viewModel.Favourites));
            _configService.SetConfigValue(ConfigurationService.MENU_ALIVE_DURATION, _viewModel.MenuAliveDuration.ToString());
            _configService.SetConfigValue(ConfigurationService.QUICK_LINK, _viewModel.QuickLink);
            // The lists are compared channel by channel; with none stored before, they differ.
            if (oldFavourites == null || !oldFavourites.SequenceEqual(_viewModel.Favourites))
            {
                // The publisher is static on MainWindow and is checked for null, so saving still
                // completes when it is not set.
                if (MainWindow.EventPublisher != null)
                {
                    MainWindow.EventPublisher.SendFavouritesChanged(oldFavourites, _viewModel.Favourites);
                }
            }
            Close();
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            SelectExecutableFile();
        }

        private void btnBrowse_TouchDown(object sender, TouchEventArgs e)
        {
            FrameworkElement s = sender as FrameworkElement;
            if (s == null)
            {
                return;
            }
            s.CaptureTouch(e.TouchDevice);
            e.Handled = true;
        }

        private void btnBrowse_TouchUp(object sender, TouchEventArgs e)
        {
            FrameworkElement s = sender as FrameworkElement;
            if (s == null)
            {
                return;
            }

            TouchPoint tp = e.GetTouchPoint(s);
            Rect b = new Rect(new Point(0, 0), s.RenderSize);
            if (b.Contains(tp.Position))
            {
                SelectExecutableFile();
            }
            s.ReleaseTouchCapture(e.TouchDevice);
            e.Handled = true;
        }

        private void SelectExecutableFile()
        {
            // The filter string pairs a label with a pattern, separated by "|", so only .exe files
            // are offered.
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.DefaultExt = ".exe";
            fileDialog.Filter = "Ausführbare Datei (.exe)|*.exe";
            bool? result = fileDialog.ShowDialog();

            // ShowDialog returns a nullable bool; a cancelled or dismissed dialog leaves QuickLink
            // as it was.
            if (result == true)
            {
                _viewModel.QuickLink = fileDialog.FileName;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Unsaved edits live only in the view model, including the favourites array
            // deserialized at construction, so closing here discards them.
            Close();
        }

        private void btnClose_TouchDown(object sender, TouchEventArgs e)
        {
            FrameworkElement s = sender as FrameworkElement;
            if (s == null)
            {
                return;
            }
            s.CaptureTouch(e.TouchDevice);
            e.Handled = true;
        }

        private void btnClose_TouchUp(object sender, TouchEventArgs e)
        {
            FrameworkElement s = sender as FrameworkElement;
            if (s == null)
            {
                return;
            }

            TouchPoint tp = e.GetTouchPoint(s);
            Rect b = new Rect(new Point(0, 0), s.RenderSize);
            if (b.Contains(tp.Position))
            {
                Close();
            }
            s.ReleaseTouchCapture(e.TouchDevice);
            e.Handled = true;
        }

        private void btnSearchReceiver_Click(object sender, RoutedEventArgs e)
        {
            ShowSearchReceiverDialog();
        }

        private void btnSearchReceiver_TouchDown(object sender, TouchEventArgs e)
        {
            FrameworkElement s = sender as FrameworkElement;
            if (s == null)
            {
                return;
            }
            s.CaptureTouch(e.TouchDevice);
            e.Handled = true;
        }

        private void btnSearchReceiver_TouchUp(object sender, TouchEventArgs e)
        {
            FrameworkElement s = sender as FrameworkElement;
            if (s == null)
            {
                return;
            }

            TouchPoint tp = e.GetTouchPoint(s);
            Rect b = new Rect(new Point(0, 0), s.RenderSize);
            if (b.Contains(tp.Position))
            {
                ShowSearchReceiverDialog();
            }
            s.ReleaseTouchCapture(e.TouchDevice);
            e.Handled = true;
        }

        /// <summary>
        /// Passing null startup config is only valid because FirstOpen stays false here, so the
        /// dialog never opens a main window with it.
        /// </summary>
        private void ShowSearchReceiverDialog()
        {
            // search for available receivers
            SearchReceiverDialog dlg = new SearchReceiverDialog(null);
            // Opened without blocking, so this dialog stays usable; a receiver chosen there goes
            // straight to the configuration service, while SelectedReceiver here keeps the value
            // read at construction.
            dlg.Show();
        }

        private void btnSelectFav_Click(object sender, RoutedEventArgs e)
        {
            // Several slot buttons can share this handler; the pressed button's caption tells
            // SelectFavourite which slot to fill.
            Button button = sender as Button;
            SelectFavourite(button);
        }

        private void btnSelectFav_TouchDown(object sender, TouchEventArgs e)
        {
            FrameworkElement s = sender as FrameworkElement;
            if (s == null)
            {
                return;
            }
            s.CaptureTouch(e.TouchDevice);
            e.Handled = true;
        }

        private void btnSelectFav_TouchUp(object sender, TouchEventArgs e)
        {
            FrameworkElement s = sender as FrameworkElement;
            if (s == null)
            {
                return;
            }

            TouchPoint tp = e.GetTouchPoint(s);
            Rect b = new Rect(new Point(0, 0), s.RenderSize);
            if (b.Contains(tp.Position))
            {
                SelectFavourite(s as Button);
            }
            s.ReleaseTouchCapture(e.TouchDevice);
            e.Handled = true;
        }

        /// <summary>
        /// The button caption is the 1-based favourite slot: caption "3" writes index 2. A
        /// non-numeric caption throws, and a slot beyond the array throws too.
        /// </summary>
        private void SelectFavourite(Button btn)
        {
            // Without a selected channel, pressing a slot button changes nothing.
            if (_viewModel.SelectedChannel != null)
            {
                int favouriteSlot = int.Parse(btn.Content.ToString());
                Channel[] favouriteList = _viewModel.Favourites;
                favouriteList[favouriteSlot - 1] = _viewModel.SelectedChannel;
                // The same array is assigned back through the property setter after one element
                // was replaced.
                _viewModel.Favourites = favouriteList;
                // Rebuilding the list refreshes the captions, so the slot shows the new channel's
                // name while its selection is kept.
                FillFavouriteList();
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting a channel while a favourite slot is selected overwrites that slot; -1
            // means no slot, so nothing changes.
            if (_viewModel.SelectedChannel != null && _selectedFavouriteIndex > -1)
            {
                Channel[] favouriteList = _viewModel.Favourites;
                // With slot 2 selected (index 1), picking a channel stores it at Favourites[1],
                // replacing the previous entry.
                favouriteList[_selectedFavouriteIndex] = _viewModel.SelectedChannel;
                _viewModel.Favourites = favouriteList;
                FillFavouriteList();
            }
        }

        private void listFavourites_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            // The selection becomes null when the items are cleared or the user deselects, and -1
            // then stops channel picks from writing into a slot.
            if (listBox.SelectedItem == null)
            {
                _selectedFavouriteIndex = -1;
            }
            else
            {
                ListBoxItem listBoxItem = listBox.SelectedItem as ListBoxItem;
                // Each favourite item's Tag holds its 1-based slot number, converted here to a
                // 0-based array index.
                _selectedFavouriteIndex = int.Parse(listBoxItem.Tag.ToString()) - 1;
            }
        }
    }
}
