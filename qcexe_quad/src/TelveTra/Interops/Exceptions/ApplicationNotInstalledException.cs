namespace TelveTra.Interops.Exceptions
{
    using System;

    /// <summary>
    /// This exception is thrown if the client wasn't installed.
    /// </summary>
    public class ApplicationNotInstalledException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationNotInstalledException" /> class.
        /// </summary>
        public ApplicationNotInstalledException() : base()
        {
        }
    }
}
