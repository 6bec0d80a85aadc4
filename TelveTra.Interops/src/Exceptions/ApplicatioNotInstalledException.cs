/*
 * Internal exception with only a parameterless constructor, carrying no message of its own.
 */
using System;

namespace TelveTra.Interops.Exceptions
{
    internal class ApplicatioNotInstalledException : Exception
    {
        public ApplicatioNotInstalledException()
        {
        }
    }
}
