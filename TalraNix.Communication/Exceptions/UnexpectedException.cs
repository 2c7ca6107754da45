/*
 * An exception that carries only the message given to its constructor.
 */
using System;

namespace TalraNix.Communication.Exceptions
{
    public class UnexpectedException : Exception
    {
        public UnexpectedException(string message) : base(message)
        {
        }
    }
}
