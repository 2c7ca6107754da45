/*
 * Defines an exception that carries a service error's kind, message, error code and stack trace
 * text. The stack trace text is held as its own string, apart from the base Exception stack trace.
 * The subclass marks itself as a business error.
 */
using System;

namespace TalraNix.Communication.Classes
{
    public class ServiceException : Exception
    {
        public ServiceExceptionType ServiceExceptionType { get; set; }

        public string ServiceExceptionMessage { get; set; }

        public string ErrorCode { get; set; }

        public string StackTraceString { get; set; }

        public ServiceException() : base()
        {
        }

        public ServiceException(string message) : base(message)
        {
            ServiceExceptionMessage = message;
        }

        public ServiceException(string message, string errorCode = null, Exception innerException = null, string stackTraceString = null)
            : base(message, innerException)
        {
            this.ServiceExceptionMessage = message;
            this.ErrorCode = errorCode;
            this.StackTraceString = stackTraceString;
        }
    }

    // BusinessException
    public class BusinessException : ServiceException
    {
        /// <summary>
        /// This is the only constructor, so every BusinessException starts as Business with no
        /// message; the base class keeps the default, Standard.
        /// </summary>
        public BusinessException()
        {
            ServiceExceptionType = ServiceExceptionType.Business;
        }
    }
}
