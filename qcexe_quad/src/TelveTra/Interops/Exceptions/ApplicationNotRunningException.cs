namespace TelveTra.Interops.Exceptions
{
    using System;

    /// <summary>
    /// This exception is thrown if the application wasn't provided to run on the receiver.
    /// </summary>
    public class ApplicationNotRunningException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationNotRunningException" /> class.
        /// </summary>
        public ApplicationNotRunningException() : base()
        {
        }
    }
}
