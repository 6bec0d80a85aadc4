/*
 * Shows a television stream in a VLC player inside this window and lets the user switch channels,
 * change volume, toggle fullscreen or framed mode and open dialogs from a flyout menu. The
 * constructor runs in a fixed order: it sets up the player, builds the view model, applies startup
 * options, finds the stream protocol (showing a search dialog until one is found) and then starts
 * the current channel. A single click on the video, once no second click has followed within 500
 * ms, toggles the menu, and a double click switches between fullscreen and framed mode. While the
 * menu is open, a System.Timers.Timer closes it after the view model's MenuAliveDuration, and menu
 * actions restart that countdown. When started with the Remoteable option, an API server and an
 * event publisher are created, so remote callers can change channels and receive started and mute
 * events.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using TelveTra.BusinessModel.Entities;
using TelveTra.Interops;
using TelveTra.Desktop.Remote;
using TelveTra.Desktop.ViewModels;

namespace TalroNex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Fields

        private static readonly ILog _log = LogManager.GetLogger(typeof(App));

        private static readonly int UPPER_MARGIN = 0;
        private static readonly int RIGHT_MARGIN = 0;
        /// <summary>
        /// Width of the flyout menu in device-independent units; it sets both the popup border
        /// width and the menu's horizontal offset from the right edge.
        /// </summary>
        private static readonly int MENU_WIDTH = 325;

        /// <summary>
        /// VLC media option added to every Play call; the value is the network cache length in
        /// milliseconds.
        /// </summary>
        private static readonly string NETWORK_CACHE = ":network-caching=1500";

        private MainPageViewModel _viewModel;

        /// <summary>
        /// Menu auto-close timer; null whenever the menu countdown is not running, which ResetTimer
        /// relies on to do nothing while the menu is closed.
        /// </summary>
        private System.Timers.Timer _timer;

        /// <summary>
        /// Volume saved by Mute and restored by UnMute.
        /// </summary>
        private int _oldVolume;

        private ApplicationViewer _appViewer;
        /// <summary>
        /// Tracks whether _appViewer is open, so that only one viewer is created and it is closed
        /// when the window closes or the next single click is handled.
        /// </summary>
        private bool _appViewerVisible;

        private string _protocol;

        /// <summary>
        /// Delays single-click handling by 500 ms so that a double click can cancel it; created in
        /// the constructor and stopped right away, so it only runs after a click starts it.
        /// </summary>
        private static DispatcherTimer _clickWaitTimer;

        /// <summary>
        /// Created only when the Remoteable startup option is "true"; it receives an ApiBridge
        /// wrapping this window.
        /// </summary>
        private static ApiCommunicationServer _apiServer;

        /// <summary>
        /// Stays null unless the Remoteable option is set, so every send through EventPublisher is
        /// guarded by a null check.
        /// </summary>
        private static ApplicationEventPublisher _eventPublisher;

        [DllImport("user32.dll")]
        private static extern uint GetMessageExtraInfo();

        [DllImport("User32.dll")]
        private static extern IntPtr SetForegroundWindow(int hWnd);

        #endregion

        public MainPageViewModel ViewModel
        {
            get { return _viewModel; }
        }

        public Vlc.DotNet.Wpf.VlcControl Player
        {
            get { return vlcPlayer; }
        }

        public static ApplicationEventPublisher EventPublisher
        {
            get { return _eventPublisher; }
        }

        public enum StartupOptions
        {
            License,
            Remoteable,
            Volume,
            Frameless,
            Mute,
            CurrentChannel
        }

        public MainWindow(Dictionary<StartupOptions, string> options)
        {
            // Initialize the player and window 
            InitializeComponent();
            // The player is configured before the view model exists, so its options and library
            // lookup do not depend on settings; volume comes later through VideoOutChanged.
            InitPlayer();

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // Load settings and get last channel
            _viewModel = new MainPageViewModel();

            // Window style, resize mode, state and frameless flag are written to this view model
            // rather than to the window itself.
            DataContext = _viewModel;

            // Start timer to catch click event for flyout menu
            _clickWaitTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 500), DispatcherPriority.Background, new EventHandler(clickWaitTimer_Tick), Dispatcher.CurrentDispatcher);
            _clickWaitTimer.Stop();

            _appViewerVisible = false;

            // A null options dictionary falls back to fullscreen; startup options are applied
            // before protocol detection so that the window mode, volume and starting channel are
            // set before the first stream plays.
            if (options != null)
            {
                InitializeByStartupOptions(options);
            }
            else
            {
                // start maximized if no startup options are available (debug / dev mode)
                SetFramelessMode(true);
            }

            ProtocolDetectionService.StreamProtocol protocolDetectionResult;
            
            // Keeps probing the stream server until it reports HTTP or RTSP; each time it reports
            // NotAvailable, a modal SearchReceiverDialog is shown and detection runs again,
            // reading StreamServerIP afresh.
            do
            {
                // IPAddress.Parse throws if StreamServerIP is not a valid address string.
                ProtocolDetectionService pds = new ProtocolDetectionService(System.Net.IPAddress.Parse(_viewModel.StreamServerIP));
                protocolDetectionResult = pds.DetectStreamProtocol();
                switch (protocolDetectionResult)
                {
                    case ProtocolDetectionService.StreamProtocol.HTTP:
                        _protocol = "http://";
                        break;
                    case ProtocolDetectionService.StreamProtocol.RTSP:
                        _protocol = "rtsp://";
                        break;
                    case ProtocolDetectionService.StreamProtocol.NotAvailable:
                        // _protocol is not set here; the loop condition makes sure the method only
                        // continues once a later pass sets it.
                        SearchReceiverDialog sd = new SearchReceiverDialog(options);
                        sd.ShowDialog();
                        break;
                    // Any other detection result is treated as HTTP.
                    default:
                        _protocol = "http://";
                        break;
                }
            } while (protocolDetectionResult == ProtocolDetectionService.StreamProtocol.NotAvailable);

            // Start player 
            _log.Debug("Start player");
            _log.Debug("Url: " + new Uri(_protocol + _viewModel.StreamUrl));

            // closeMenu is true here, which also stops any menu timer.
            ChangeChannel(_viewModel.CurrentChannel, true);

            // Only a remote-started instance announces that it has started.
            if (EventPublisher != null)
            {
                EventPublisher.SendApplicationStarted();
            }
        }

        private void InitializeByStartupOptions(Dictionary<StartupOptions, string> options)
        {
            // Remoteable is compared after ToLower, so "True" and "TRUE" both enable it, while
            // Frameless and Mute below need exactly "True".
            if (options.ContainsKey(StartupOptions.Remoteable) && "true".Equals(options[StartupOptions.Remoteable].ToLower()))
            {
                _log.Debug("Starting API NamedPipeServerStream");
                _apiServer = new ApiCommunicationServer(new TalroNex.Remote.ApiBridge(this));
                _eventPublisher = new ApplicationEventPublisher();
                _viewModel.IsStartedByAPI = true;
            }
            else
            {
                _viewModel.IsStartedByAPI = false;
            }

            // Any Frameless value other than "True", for example "true" or "false", gives framed
            // mode; forceExecution is true so the mode is applied whatever IsFrameless holds.
            if (options.ContainsKey(StartupOptions.Frameless))
            {
                if ("True".Equals(options[StartupOptions.Frameless]))
                {
                    SetFramelessMode(true);
                }
                else
                {
                    SetFramedMode(true);
                }
            }
            else
            {
                // start maximized if no startup options are available
                SetFramelessMode(true);
            }

            // A Volume value that does not parse, for example "loud", is ignored and the view
            // model keeps its current volume.
            if (options.ContainsKey(StartupOptions.Volume))
            {
                int volume;
                bool result = Int32.TryParse(options[StartupOptions.Volume], out volume);

                if (result)
                {
                    _viewModel.Volume = volume;
                }
            }

            // Mute is handled after Volume, so with both options present the starting volume is 0.
            if (options.ContainsKey(StartupOptions.Mute))
            {
                if ("True".Equals(options[StartupOptions.Mute]))
                {
                    _viewModel.Volume = 0;
                }
            }

            if (options.ContainsKey(StartupOptions.CurrentChannel))
            {
                // Int32.Parse throws on a non-numeric channel value; the channel found for that
                // number becomes CurrentChannel, which the constructor then plays.
                _viewModel.CurrentChannel = _viewModel.FindChannelByNumber(Int32.Parse(options[StartupOptions.CurrentChannel]));
            }
        }

        /// <summary>
        /// Must be called from API thread
        /// </summary>
        /// <param name="newChannel"></param>
        public void ChangeChannelRemotely(Channel newChannel)
        {
            // closeMenu is false, so an open menu stays open and its countdown restarts.
            ChangeChannel(newChannel, false);
            // Work on the window is queued onto its dispatcher at ContextIdle so that it runs on
            // the UI thread after pending work.
            Dispatcher.BeginInvoke(
                (Action)(() =>
                    {
                        Activate();
                        WindowState = WindowState.Maximized;
                        // Setting Topmost to true and back to false brings the window in front of
                        // other windows without keeping it on top.
                        Topmost = true;
                        Topmost = false;
                        Focus();
                    }),
                DispatcherPriority.ContextIdle,
                null);
        }

        /// <summary>
        /// To prevent InvalidOperationExceptions the "forceExecution" parameter 
        /// of SetFramelessMode() and SetFramedMode is required and must be true
        /// if modified from a foreign thread
        /// </summary>
        /// <param name="forceExecution"></param>
        public void SetFramelessMode(bool forceExecution)
        {
            // Without forceExecution nothing happens if the window is already frameless; with it
            // the same settings are written again.
            if (forceExecution || !_viewModel.IsFrameless)
            {
                Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                    {
                        _viewModel.WindowStyle = WindowStyle.None;
                        _viewModel.ResizeMode = ResizeMode.NoResize;
                        _viewModel.WindowState = WindowState.Maximized;
                        _viewModel.IsFrameless = true;
                    }));
            }
        }

        /// <summary>
        /// To prevent InvalidOperationExceptions the "forceExecution" parameter 
        /// of SetFramelessMode() and SetFramedMode is required and must be true
        /// if modified from a foreign thread
        /// </summary>
        /// <param name="forceExecution"></param>
        public void SetFramedMode(bool forceExecution)
        {
            // Mirror of SetFramelessMode: without forceExecution it only acts when the window is
            // currently frameless.
            if (forceExecution || _viewModel.IsFrameless)
            {
                Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                    {
                        _viewModel.WindowStyle = WindowStyle.SingleBorderWindow;
                        _viewModel.ResizeMode = ResizeMode.CanResize;
                        _viewModel.WindowState = WindowState.Maximized;
                        _viewModel.IsFrameless = false;
                    }));
            }
        }

        /// <summary>
        /// Passes the option list to VLC and attaches the handlers before EndInit, so that they are
        /// in place when the control finishes initialising.
        /// </summary>
        private void InitPlayer()
        {
            string[] options = new[] {
                "--sout-x264-preset=ultrafast",    
                "--sout-x264-tune=film",
                "--avcodec-skiploopfilter=4",
                "--avcodec-hw=dxva2",
                "--audio-resampler=any",
                "--vout=any",           //--vout=any | direct3d | openglles2 | winhibit | directdraw               
                "--stream-filter=httplive",
                "--preferred-resolution=240",
            };

            vlcPlayer.MediaPlayer.VlcMediaplayerOptions = options;            
            vlcPlayer.MediaPlayer.VlcLibDirectoryNeeded += OnVlcControlNeedsLibDirectory;
            vlcPlayer.MediaPlayer.VideoOutChanged += MediaPlayer_VideoOutChanged;
            vlcPlayer.MediaPlayer.EndInit();

            // Add mouse event catcher
            var mouseEventCatcher = new System.Windows.Forms.Panel();
            mouseEventCatcher.Dock = System.Windows.Forms.DockStyle.Fill;
            mouseEventCatcher.BackColor = System.Drawing.Color.Transparent;
            mouseEventCatcher.MouseClick += new System.Windows.Forms.MouseEventHandler(mouseEventCatcher_MouseClick);
            mouseEventCatcher.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(mouseEventCatcher_MouseDoubleClick);
            vlcPlayer.MediaPlayer.Controls.Add(mouseEventCatcher);
        }

        private void MediaPlayer_VideoOutChanged(object sender, Vlc.DotNet.Core.VlcMediaPlayerVideoOutChangedEventArgs e)
        {
            // Each new video output resets the player volume from the view model, so a newly
            // loaded stream uses the chosen volume.
            vlcPlayer.MediaPlayer.Audio.Volume = _viewModel.Volume; // restore volume after loading stream
        }

        private void mouseEventCatcher_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // WinForms raises MouseClick for the first click before MouseDoubleClick; stopping the
            // timer here cancels that pending single-click action.
            _clickWaitTimer.Stop();

            if (_viewModel.IsFrameless)
            {
                // The handlers are called with null event args, which is why the fullscreen and
                // framed handlers check e for null.
                btnFramed_PreviewMouseLeftButtonUp(this, null);
            }
            else
            {
                btnFullscreen_PreviewMouseLeftButtonUp(this, null);
            }
        }

        private void mouseEventCatcher_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Restarts the 500 ms wait; if no double click stops it, clickWaitTimer_Tick toggles
            // the menu.
            _clickWaitTimer.Start();
        }

        private void OnVlcControlNeedsLibDirectory(object sender, Vlc.DotNet.Forms.VlcLibDirectoryNeededEventArgs e)
        {
            var currentAssembly = Assembly.GetEntryAssembly();
            var currentDirectory = new FileInfo(currentAssembly.Location).DirectoryName;

            if (currentDirectory == null)
            {
                return;
            }

            // The VLC library folder is chosen by the entry assembly's processor architecture: X86
            // uses the x86 folder, any other value (such as MSIL or Amd64) uses the x64 folder.
            if (AssemblyName.GetAssemblyName(currentAssembly.Location).ProcessorArchitecture == ProcessorArchitecture.X86)
            {
                e.VlcLibDirectory = new DirectoryInfo(Path.Combine(currentDirectory, @"Vlc\x86\Rincewind\"));
            }
            else
            {
                e.VlcLibDirectory = new DirectoryInfo(Path.Combine(currentDirectory, @"Vlc\x64\Rincewind\"));
            }
        }

        private void ShowFlyoutMenu()
        {
            if (!tvMenu.IsOpen)
            {
                _log.Debug("Open menu...");
                // avoid overriding non-persisted volume
                _viewModel.ReloadSettings();
                RootPopupBorder.Width = MENU_WIDTH;
                // The menu is as tall as the window content, and the offsets put it at the right
                // edge: with contentGrid 1920 wide, HorizontalOffset is 1920 - (0 + 325) = 1595.
                RootPopupBorder.Height = ((Grid)Content).RenderSize.Height;
                tvMenu.VerticalOffset = UPPER_MARGIN - contentGrid.ActualHeight;
                tvMenu.HorizontalOffset = contentGrid.ActualWidth - (RIGHT_MARGIN + MENU_WIDTH);
                tvMenu.IsOpen = true;

                // Opening the menu always starts a new auto-close countdown.
                StartTimer();
            }
        }

        private void ChangeChannel(Channel newChannel, bool closeMenu)
        {
            _log.Debug("Start changing channel");

            // Stop player 
            _log.Debug("Stop player");
            // The running stream is stopped before CurrentChannel changes, and StreamUrl is then
            // read after the change so the URI points at the new channel.
            vlcPlayer.MediaPlayer.Stop();

            // Start player 
            _log.Debug("Start player");
            _viewModel.CurrentChannel = newChannel;
            // The URI joins _protocol and StreamUrl, and the network caching option goes along as
            // a media option.
            vlcPlayer.MediaPlayer.Play(new Uri(_protocol + _viewModel.StreamUrl), new[] { " " + NETWORK_CACHE });

            if (closeMenu)
            {
                _log.Debug("Close menu");
                // Close menu after change channel
                tvMenu.IsOpen = false;
                // Closing the menu also stops its countdown so that TimerIntervalElapsed does not
                // fire later.
                StopTimer();
            }
            else
            {
                _log.Debug("Menu stays open, reset menu alive timer");
                // Menu stays open, reset menu alive timer
                ResetTimer();
            }
        }

        private void StartTimer()
        {
            _log.Debug("Start timer (menu alive duration: " + _viewModel.MenuAliveDuration + " sec.)");
            // Start timer to close menu after a timeout
            if (_timer != null)
            {
                // Any earlier timer is stopped and dropped first, so at most one countdown is
                // running at a time.
                StopTimer();
            }

            _timer = new System.Timers.Timer();
            // MenuAliveDuration is in seconds and Interval in milliseconds: 10 seconds gives
            // 10000.
            _timer.Interval = _viewModel.MenuAliveDuration * 1000;
            _timer.Elapsed += TimerIntervalElapsed;
            _timer.Start();
        }

        private void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Stop();
                // Setting _timer to null marks the countdown as inactive for ResetTimer and
                // StartTimer.
                _timer = null;
            }
        }

        private void ResetTimer()
        {
            if (_timer != null)
            {
                // Stopping and starting a System.Timers.Timer begins a new full interval, so the
                // menu stays open for another MenuAliveDuration from now.
                _timer.Stop();
                _timer.Start();
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the timer is stopped and
        /// the popup is closed through the application dispatcher, where the timer is started and
        /// reset too.
        /// </summary>
        private void TimerIntervalElapsed(object sender, object e)
        {
            // Runs on a thread-pool thread.
            _log.Debug("Menu alive time elapsed, close menu");

            System.Windows.Application.Current.Dispatcher.Invoke(
                (Action)(() =>
                    {
                        // Close menu after interval
                        StopTimer();
                        tvMenu.IsOpen = false;
                    })
                );
        }

        #region Events

        /// <summary>
        /// The player gets the view model's Volume rather than the slider's own value; the log
        /// lines show all three values for comparison.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var slider = (Slider)sender;

            _log.Debug("Volume before setting: " + Player.MediaPlayer.Audio.Volume);
            _log.Debug("Volume value from Slider: " + (int)slider.Value);
            _log.Debug("Volume value from ViewModel: " + _viewModel.Volume);

            Player.MediaPlayer.Audio.Volume = _viewModel.Volume;

            _log.Debug("Volume after setting: " + Player.MediaPlayer.Audio.Volume);
            
            
            // Reset the menu alive timer
            ResetTimer();
        }

        private void btnSettings_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Touch raises both TouchUp and a promoted mouse event; the mouse event is marked
            // handled here, so TouchUp alone does the work and the action runs once per touch.
            if (e.StylusDevice != null)
            {
                // PreviewMouseLeftButtonUp is raised by MouseDown and ToushDown
                // the next line prevents the use of the MouseDown event
                e.Handled = true;
            }
            else
            {
                _log.Debug("btnSettings_PreviewMouseLeftButtonUp()");
                ShowSettings();
            }
        }

        private void btnSettings_TouchUp(object sender, TouchEventArgs e)
        {
            ShowSettings();

            if (e != null)
                e.Handled = true;
        }

        private void ShowSettings()
        {
            _log.Debug("Settings button clicked in menu");
            // Close menu and order the settings dialog
            tvMenu.IsOpen = false;

            // show dialog
            new SettingsDialog(_viewModel.IsStartedByAPI, _viewModel.HDEnabled) { Owner = this }.ShowDialog();

            // Reload setting e.g. for Stream URI
            _viewModel.ReloadSettings();
        }

        private void btnMute_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                // PreviewMouseLeftButtonUp is raised by MouseDown and ToushDown
                // the next line prevents the use of the MouseDown event
                e.Handled = true;
            }
            else
            {
                ToggleMuteState();
            }
        }

        /// <summary>
        /// Unlike the other TouchUp handlers, this one does not mark the event handled.
        /// </summary>
        private void btnMute_TouchUp(object sender, TouchEventArgs e)
        {
            ToggleMuteState();
        }

        private void ToggleMuteState()
        {

            _log.Debug("Mute button clicked in menu");

            // Any non-zero volume counts as unmuted; a volume of exactly 0, whatever set it,
            // counts as muted.
            if (_viewModel.Volume != 0)
            { 
                Mute();
            }
            else
            { 
                UnMute();
            }
        }

        public void UnMute()
        {
            _log.Debug("Volume set to " + _oldVolume);
            _viewModel.Volume = _oldVolume;
            if (EventPublisher != null)
            {
                EventPublisher.SendUnMuted();
            }
        }

        public void Mute()
        {
            _log.Debug("Volume set to 0");
            // The current volume is saved before zeroing so that UnMute can bring it back.
            _oldVolume = _viewModel.Volume;
            _viewModel.Volume = 0;

            if (EventPublisher != null)
            {
                EventPublisher.SendMuted();
            }
        }

        private void btnPrevious_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                // PreviewMouseLeftButtonUp is raised by MouseDown and ToushDown
                // the next line prevents the use of the MouseDown event
                e.Handled = true;
            }
            else
            {
                _log.Debug("btnPrevious_PreviewMouseLeftButtonUp()");
                SelectPrevious();
            }
        }

        private void btnPrevious_TouchUp(object sender, TouchEventArgs e)
        {
            _log.Debug("btnPrevious_TouchUp()");
            SelectPrevious();
            e.Handled = true;
        }

        /// <summary>
        /// Stepping channels keeps the menu open and restarts its countdown; the channel's Name is
        /// read for logging, so a null result from FindPreviousChannel throws there.
        /// </summary>
        private void SelectPrevious()
        {

            _log.Debug("Previous channel button clicked in menu");
            // Select previous channel
            var channel = _viewModel.FindPreviousChannel();
            _log.Debug("Change to channel " + channel.Name);

            ChangeChannel(channel, false);
        }

        private void btnNext_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                // PreviewMouseLeftButtonUp is raised by MouseDown and ToushDown
                // the next line prevents the use of the MouseDown event
                e.Handled = true;
            }
            else
            {
                _log.Debug("btnNext_PreviewMouseLeftButtonUp()");
                SelectNext();
            }
        }

        private void btnNext_TouchUp(object sender, TouchEventArgs e)
        {
            _log.Debug("btnNext_TouchUp()");
            SelectNext();
            e.Handled = true;
        }

        /// <summary>
        /// Same flow as SelectPrevious, using FindNextChannel.
        /// </summary>
        private void SelectNext()
        {

            _log.Debug("Next channel button clicked in menu");
            // Select next channel
            var channel = _viewModel.FindNextChannel();
            _log.Debug("Change to channel " + channel.Name);
            ChangeChannel(channel, false);
        }

        private void btnAppViewer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                // PreviewMouseLeftButtonUp is raised by MouseDown and ToushDown
                // the next line prevents the use of the MouseDown event
                e.Handled = true;
            }
            else
            {
                ShowAppViewer();
            }
        }

        private void btnAppViewer_TouchUp(object sender, TouchEventArgs e)
        {
            ShowAppViewer();

            if (e != null)
                e.Handled = true;
        }

        /// <summary>
        /// Creates a viewer with the window's current size and position only when none is open; a
        /// second request while it is visible does nothing.
        /// </summary>
        private void ShowAppViewer()
        {
            if (!_appViewerVisible)
            {
                _appViewer = new ApplicationViewer(this.ActualWidth, this.ActualHeight, Left, Top);
                _appViewer.Show();

                _appViewerVisible = true;

                // Close menu 
                tvMenu.IsOpen = false;
            }
        }

        /// <summary>
        /// Closes the viewer first and then stops playback, and only if it is playing.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
			// Close application viewer
			if (_appViewerVisible)
			{
				_log.Debug("Close Application Viewer");
				_appViewer.Close();
			}


			if (vlcPlayer.MediaPlayer.IsPlaying)
			{
				// Stop TV 
				_log.Debug("Stop player");
				vlcPlayer.MediaPlayer.Stop();
			}
		}

        private void btnPower_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                // PreviewMouseLeftButtonUp is raised by MouseDown and ToushDown
                // the next line prevents the use of the MouseDown event
                e.Handled = true;
            }
            else
            {
                CloseApplication();
            }
        }

        private void btnPower_TouchUp(object sender, TouchEventArgs e)
        {
            CloseApplication();

            if (e != null)
                e.Handled = true;
        }

        /// <summary>
        /// A remote-started instance goes to standby, stopping playback and minimising while the
        /// process keeps running; a standalone instance closes the window.
        /// </summary>
        private void CloseApplication()
        {
            if (_viewModel.IsStartedByAPI)
            {
                StandBy();
            }
            else
            {
                TurnOff();
            }
        }

        private void btnQC_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                // PreviewMouseLeftButtonUp is raised by MouseDown and ToushDown
                // the next line prevents the use of the MouseDown event
                e.Handled = true;
            }
            else
            {
                Minimize();
            }
        }

        private void btnQC_TouchUp(object sender, TouchEventArgs e)
        {
            Minimize();

            if (e != null)
                e.Handled = true;
        }

        private void Minimize()
        {
            // put window in background
            _viewModel.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Runs 500 ms after a single click that was not followed by a double click; it stops
        /// itself first so that it fires once per click.
        /// </summary>
        private void clickWaitTimer_Tick(object sender, EventArgs e)
        {
            _clickWaitTimer.Stop();

            if (!tvMenu.IsOpen)
            {
                ShowFlyoutMenu();
            }
            else
            {
                tvMenu.IsOpen = false;
            }

            // Any single click on the video also closes an open application viewer.
            if (_appViewerVisible)
            {
                _appViewer.Close();
                _appViewerVisible = false;
            }
        }

        private void btnFullscreen_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // e can be null when called from the double-click handler, and null counts as a mouse
            // action.
            if (e != null && e.StylusDevice != null)
            {
                // PreviewMouseLeftButtonUp is raised by MouseDown and ToushDown
                // the next line prevents the use of the MouseDown event
                e.Handled = true;
            }
            else
            {
                SetFullScreen();
            }
        }

        private void btnFullscreen_TouchUp(object sender, TouchEventArgs e)
        {
            SetFullScreen();
            if (e != null)
                e.Handled = true;
        }

        /// <summary>
        /// Sets the window to fullscreen/borderless state
        /// </summary>
        private void SetFullScreen()
        {
            _viewModel.WindowStyle = WindowStyle.None;
            _viewModel.ResizeMode = ResizeMode.NoResize;
            // Going through Normal before Maximized makes the state change again even when the
            // window was already maximised, so the new borderless style is applied to a fresh
            // maximised window.
            _viewModel.WindowState = WindowState.Normal;
            _viewModel.WindowState = WindowState.Maximized;
            _viewModel.IsFrameless = true;
            tvMenu.IsOpen = false;
            StopTimer();
        }

        private void btnFramed_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e != null && e.StylusDevice != null)
            {
                // PreviewMouseLeftButtonUp is raised by MouseDown and ToushDown
                // the next line prevents the use of the MouseDown event
                e.Handled = true;
            }
            else
            {
                SetFramed();
            }
        }

        private void btnFramed_TouchUp(object sender, TouchEventArgs e)
        {
            SetFramed();
            if (e != null)
                e.Handled = true;
        }

        /// <summary>
        /// Sets the window to a framed window state
        /// </summary>
        private void SetFramed()
        {
            _viewModel.WindowStyle = WindowStyle.SingleBorderWindow;
            _viewModel.ResizeMode = ResizeMode.CanResize;
            _viewModel.WindowState = WindowState.Maximized;
            // The window size is set to the work area and its position to the top-left corner,
            // alongside the maximised state.
            Width = SystemParameters.WorkArea.Width;
            Height = SystemParameters.WorkArea.Height;
            Left = 0;
            Top = 0;
            _viewModel.IsFrameless = false;
            tvMenu.IsOpen = false;
            StopTimer();
        }

        /// <summary>
        /// Only logs the exception's message and stack trace; it does not handle the exception, and
        /// the `as` cast yields null if the exception object is not a System.Exception.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            _log.Error((e.ExceptionObject as System.Exception).Message);
            _log.Error((e.ExceptionObject as System.Exception).StackTrace);
        }

        private void btnInfo_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                // PreviewMouseLeftButtonUp is raised by MouseDown and ToushDown
                // the next line prevents the use of the MouseDown event
                e.Handled = true;
            }
            else
            {
                ShowInfo();
            }
        }

        private void btnInfo_TouchUp(object sender, TouchEventArgs e)
        {
            ShowInfo();
            if (e != null)
                e.Handled = true;
        }


        private void ShowInfo()
        {
            var info = new InfoDialog();
            // The info dialog is shown modeless, so the menu is closed and its countdown stopped
            // while the dialog stays open.
            info.Show();
            // Close menu 
            tvMenu.IsOpen = false;
            StopTimer();
        }


        /// <summary>
        /// Stops playback and minimises, but leaves the window and the API server running.
        /// </summary>
        public void StandBy()
        {
            if (vlcPlayer.MediaPlayer.IsPlaying)
            {
                vlcPlayer.MediaPlayer.Stop();
            }

            _viewModel.WindowState = WindowState.Minimized;
        }

        public void TurnOff()
        {
            if (vlcPlayer.MediaPlayer.IsPlaying)
            {
                vlcPlayer.MediaPlayer.Stop();
            }

            // Close raises Window_Closing; playback is already stopped at this point.
            Close();
        }

        /// <summary>
        /// Event handler for favourites button click event
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Each favourites button takes its Channel from its DataContext; a button with no
            // channel does nothing.
            var button = sender as Button;
            var channel = (Channel)button.DataContext;

            if (channel != null)
            {
                _log.Debug("Favourite " + channel.Name + " selected");
                if (vlcPlayer != null)
                {           
                    ChangeChannel(channel, true);
                }
            }
        }

        /// <summary>
        /// Scrolling the channel list counts as activity and keeps the menu open.
        /// </summary>
        private void listOfChannels_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ResetTimer();
        }


        #endregion
    }

}
