using log4net;
using System;
using System.Collections.Generic;
using System.Windows;
using TelveTra.Interops;

namespace TalroNex
{
    /// <summary>
    /// The start: logging from the program's config file, the startup options from the command line
    /// ("Key:Value;Key:Value", keys named as MainWindow.StartupOptions), then the receiver search
    /// while no receiver is stored, else the main window.
    /// </summary>
    public partial class App : Application
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(App));

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            log4net.Config.XmlConfigurator.Configure();

            Dictionary<MainWindow.StartupOptions, string> options = ReadStartupOptions(string.Join(" ", e.Args));

            if (string.IsNullOrEmpty(ConfigurationService.Instance().GetConfigValue(ConfigurationService.STREAM_SERVER_IP)))
            {
                // The search dialog opens the main window once a receiver is taken.
                _log.Debug("No receiver stored, open the receiver search");
                SearchReceiverDialog search = new SearchReceiverDialog(options);
                search.FirstOpen = true;
                search.Show();
            }
            else
            {
                MainWindow main = new MainWindow(options);
                MainWindow = main;
                main.Show();
            }
        }

        /// <summary>
        /// No options give null; a key that names no startup option is logged and passed over.
        /// </summary>
        private static Dictionary<MainWindow.StartupOptions, string> ReadStartupOptions(string commandLine)
        {
            if (commandLine.Trim().Length == 0)
            {
                return null;
            }

            Dictionary<MainWindow.StartupOptions, string> options = new Dictionary<MainWindow.StartupOptions, string>();
            foreach (string option in commandLine.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] keyValue = option.Split(new[] { ':' }, 2);
                MainWindow.StartupOptions key;
                if (keyValue.Length == 2 && Enum.TryParse(keyValue[0].Trim(), out key))
                {
                    options[key] = keyValue[1].Trim();
                }
                else
                {
                    _log.Warn("Unknown startup option " + option);
                }
            }
            return options;
        }
    }
}
