/*
 * Public exception that may carry a message, passed unchanged to the Exception base constructor.
 */
using System;

namespace TelveTra.Interops.Exceptions
{
    public class ApplicationNotRunningException : Exception
    {
        public ApplicationNotRunningException()
        {
        }

        public ApplicationNotRunningException(string message):base(message)
        {
        }
    }
}
