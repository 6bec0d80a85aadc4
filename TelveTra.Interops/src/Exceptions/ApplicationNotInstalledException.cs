/*
 * Public exception with an optional message, which the second constructor passes to the Exception
 * base.
 */
using System;

namespace TelveTra.Interops.Exceptions
{
    public class ApplicationNotInstalledException : Exception
    {
        public ApplicationNotInstalledException()
        {
        }

        public ApplicationNotInstalledException(string message):base(message)
        {
        } 
    }
}
