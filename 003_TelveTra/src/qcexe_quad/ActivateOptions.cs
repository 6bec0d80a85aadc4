namespace qcexe_quad
{
    using System.Media;
    using System.Net.NetworkInformation;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    using HSA = hsclient_main.HSA_API;
    using Taskbar = GAG.WindowsTools.Taskbar.Taskbar;

    /// <summary>
    /// Options for activating qcexe
    /// </summary>
    public enum ActivateOptions
    {
        /// <summary>
        /// Nothing is specified, get settings locally
        /// </summary>
        None = 0,

        /// <summary>
        /// Watch the Analyte/vial change, if it changees run another QC
        /// </summary>
        DesignMode = 1,

        /// <summary>
        /// Hide the error UI
        /// </summary>
        NoErrorUI = 2,

        /// <summary>
        /// Dont show the run-window
        /// </summary>
        NoSplashScreen = 4
        }
}
