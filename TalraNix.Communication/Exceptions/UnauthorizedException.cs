/*
 * An exception with no message; callers tell it apart by its type.
 */
using System;

namespace TalraNix.Communication.Exceptions
{
    public class UnauthorizedException : Exception
    {
        public UnauthorizedException()
        {
        }
    }
}
