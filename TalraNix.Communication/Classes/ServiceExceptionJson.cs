/*
 * A plain data holder with the same four fields as ServiceException but no Exception base. The
 * converter stores it as the error part of a result, so reading a response never builds a live
 * exception.
 */
using Newtonsoft.Json;

namespace TalraNix.Communication.Classes
{
    public class ServiceExceptionJson
    {
        public ServiceExceptionType ServiceExceptionType { get; set; }

        public string ServiceExceptionMessage { get; set; }

        public string ErrorCode { get; set; }

        public string StackTraceString { get; set; }

        public ServiceExceptionJson()
        {
        }

        public ServiceExceptionJson(string message)
        {
            ServiceExceptionMessage = message;
        }

        public ServiceExceptionJson(string message, string errorCode = null, string stackTraceString = null)
        {
            this.ServiceExceptionMessage = message;
            this.StackTraceString = stackTraceString;
            this.ErrorCode = errorCode;
        }
    }
}
