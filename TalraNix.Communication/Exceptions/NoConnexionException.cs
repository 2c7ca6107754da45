/*
 * An exception with no message; only its type carries the signal.
 */
using System;

namespace TalraNix.Communication.Exceptions
{
    public class NoConnexionException : Exception
    {
        public NoConnexionException()
        {
        }
    }
}
