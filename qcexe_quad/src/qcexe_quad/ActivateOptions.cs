namespace qcexe_quad
{
    /// <summary>
    /// Options for activating a store app through ApplicationActivationManager
    /// </summary>
    public enum ActivateOptions
    {
        /// <summary>
        /// No option
        /// </summary>
        None = 0,

        /// <summary>
        /// Activate the app for design mode
        /// </summary>
        DesignMode = 1,

        /// <summary>
        /// Show no error UI when the app fails to activate
        /// </summary>
        NoErrorUI = 2,

        /// <summary>
        /// Show no splash screen for the app
        /// </summary>
        NoSplashScreen = 4
        }
}
