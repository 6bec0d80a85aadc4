/*
 * Application exception that carries no message or inner exception of its own.
 */
using System;

namespace App.Resources
{
    class TelveTraException : Exception
    {
        public TelveTraException()
            : base()
        {
        }
    }
}
