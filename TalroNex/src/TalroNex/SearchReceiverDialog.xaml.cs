/*
 * Lets the user find SAT>IP receivers on the network and pick one of them. The start button, by
 * click or touch, runs a background worker. The worker starts a discovery client and then moves a
 * progress bar along for about ten seconds. Each device found is added on the UI thread to the
 * view model's receiver list, unless its IP is blank or already listed. Confirming a selection
 * stores the receiver and its IP through the configuration service and closes the window. Closing
 * stops discovery and, on a first open where an IP was taken, opens the main window with the
 * startup settings passed in.
 */
using log4net;
using TelveTra.BusinessModel.Entities;
using TelveTra.Desktop.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using TelveTra.Interops;
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using TelveTra.BusinessModel.EventArgs;

namespace TalroNex
{
    /// <summary>
    /// Interaktionslogik für SearchReceiverDialog.xaml
    /// </summary>
    public partial class SearchReceiverDialog : Window
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(SearchReceiverDialog));

        private BackgroundWorker _worker;
        /// <summary>
        /// Created anew on each search run; the latest one is kept so closing can stop its search.
        /// </summary>
        private SatIPDiscoveryClient _discoveryClient;
        private SearchReceiverViewModel _viewModel; 
        /// <summary>
        /// Set by the caller; together with _ipChosen it decides whether closing opens the main
        /// window.
        /// </summary>
        private bool _firstOpen;
        /// <summary>
        /// Set only by TakeIP, so it stays false when the window is closed through the close image.
        /// </summary>
        private bool _ipChosen;
        /// <summary>
        /// Not read here; it is handed unchanged to the MainWindow that closing may create.
        /// </summary>
        private Dictionary<MainWindow.StartupOptions, String> _startupConfig;

        /// <summary>
        /// Constructor of the SearchReceiverDialog class
        /// </summary>
        public SearchReceiverDialog(Dictionary<MainWindow.StartupOptions, String> startupConfig)
        {
            InitializeComponent();

            _startupConfig = startupConfig;
            _viewModel = new SearchReceiverViewModel();
            _ipChosen = false;
            this.DataContext = _viewModel;
        }

        public bool FirstOpen
        {
            get { return _firstOpen; }
            set { _firstOpen = value; }
        }

        private void btnStartSearch_Click(object sender, RoutedEventArgs e)
        {
            SearchReceiver();
        }

        private void btnStartSearch_TouchDown(object sender, TouchEventArgs e)
        {
            FrameworkElement s = sender as FrameworkElement;
            if (s == null)
            {
                return;
            }
            // Capturing keeps the touch-up on this element even if the finger slides off, so the
            // TouchUp handler can decide whether it counts.
            s.CaptureTouch(e.TouchDevice);
            e.Handled = true;
        }

        private void btnStartSearch_TouchUp(object sender, TouchEventArgs e)
        {
            FrameworkElement s = sender as FrameworkElement;
            if (s == null)
            {
                return;
            }

            // The search starts only when the finger lifts inside the element's own bounds, as a
            // click would; lifting outside just ends the capture.
            TouchPoint tp = e.GetTouchPoint(s);
            Rect b = new Rect(new Point(0, 0), s.RenderSize);
            if (b.Contains(tp.Position))
            {
                SearchReceiver();
            }
            s.ReleaseTouchCapture(e.TouchDevice);
            e.Handled = true;
        }

        /// <summary>
        /// Search the current receiver connected to the network
        /// </summary>
        private void SearchReceiver()
        {
            // The worker is built once and reused, so its handlers are attached only once however
            // often the search is started.
            if (this._worker == null)
            {
                this._worker = new BackgroundWorker();
                this._worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                this._worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
                this._worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
                this._worker.WorkerReportsProgress = true;
                this._worker.WorkerSupportsCancellation = true;
            }
            // RunWorkerAsync throws on a busy worker, so a second tap while a search runs is
            // ignored.
            if (!_worker.IsBusy)
            {
                _worker.RunWorkerAsync();
            }
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Receives the values 0 to 100 reported by worker_DoWork.
            this.pBarSearchProgress.Value = e.ProgressPercentage;
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            _discoveryClient = new SatIPDiscoveryClient();
            _discoveryClient.DeviceFound += discoveryClient_DeviceFound;
            _log.Debug("Start searching for SAT>IP devices");
            _discoveryClient.FindDevices();
            // The loop does not wait on discovery: it takes 101 steps of 100 ms (about 10 s),
            // reporting 0 to 100 for the progress bar while devices arrive through DeviceFound.
            for (int i = 0; i <= 100; i++)
            {
                Thread.Sleep(100);
                if (_worker == null)
                {
                    return;
                }
                _worker.ReportProgress(i);
            }
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        private void discoveryClient_DeviceFound(object sender, DeviceFoundEventArgs e)
        {
            _log.Debug("Found device with name " + e.Device.DeviceType.friendlyName + " at " + e.IPAddress);
            // The list update runs through the application dispatcher so the view model's list is
            // changed on the UI thread; Invoke waits until it has run.
            App.Current.Dispatcher.Invoke(new Action(delegate
            {
            bool ipExisting = false;
            Receiver receiver = new Receiver();
            receiver.IPAddress = e.IPAddress;
            receiver.Device = e.Device;
            // Duplicates are judged by the IP string alone: a second device at a listed IP is
            // dropped, and an IP that is empty or only whitespace is never added.
            foreach (Receiver rec in _viewModel.ReceiverList)
            {
                if (receiver.IPAddress.Equals(rec.IPAddress))
                {
                    _log.Debug("Device is not added as it already exists in the list");
                    ipExisting = true;
                }
            }
            if (!ipExisting && receiver.IPAddress.Trim().Length > 0)
            {
                _log.Debug("Device is new and added to the list");
                _viewModel.ReceiverList.Add(receiver);
            }
            }));
        }

        /// <summary>
        /// Button to confirm the selection of one receiver
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnTakeIP_Click(object sender, RoutedEventArgs e)
        {
                TakeIP();
        }

        private void btnTakeIP_TouchDown(object sender, TouchEventArgs e)
        {
            FrameworkElement s = sender as FrameworkElement;
            if (s == null)
            {
                return;
            }
            s.CaptureTouch(e.TouchDevice);
            e.Handled = true;
        }

        private void btnTakeIP_TouchUp(object sender, TouchEventArgs e)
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
                TakeIP();
            }
            s.ReleaseTouchCapture(e.TouchDevice);
            e.Handled = true;
        }

        private void TakeIP()
        {
            // With nothing selected, no setting changes and the window still closes.
            if (lstDevices.SelectedValue != null)
            {
                _log.Debug("Device chosen and added to application properties");
                ConfigurationService configService = ConfigurationService.Instance();
                // The whole selected receiver is stored in serialized form, and its IP is also
                // stored on its own as the stream server address.
                configService.SetConfigValue(ConfigurationService.SELECTED_RECEIVER, ObjectSerializer<Receiver>.SerializeObject((Receiver)lstDevices.SelectedValue));
                configService.SetConfigValue(ConfigurationService.STREAM_SERVER_IP, ((Receiver)(lstDevices.SelectedValue)).IPAddress);
            }
            // The flag is set even when nothing was selected.
            _ipChosen = true;
            this.Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _log.Debug("Stop searching for devices");
            // The discovery client exists only if a search has run.
            if (_discoveryClient != null)
            {
                _discoveryClient.StopSearch();
            }
            // Only a first open that ends through TakeIP creates the main window, shows it and
            // makes it the application's main window.
            if (FirstOpen && _ipChosen)
            {
                MainWindow main = new MainWindow(_startupConfig);
                App.Current.MainWindow = main;
                main.Show();
            }
        }

        /// <summary>
        /// Closes without taking an IP, so _ipChosen stays false and no main window is opened.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_worker != null && _worker.IsBusy)
            {
                _worker.Dispose();
                // A cleared field ends the search loop in worker_DoWork.
                _worker = null;
            }
            this.Close();
        }
    }
}
