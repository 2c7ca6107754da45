/*
 * Response envelope holding the outcome, a message and error details; the payload lives in the
 * generic subclass.
 */
using TalraNix.Communication.Classes;

namespace TalraNix.Communication.Models
{
    public class ServiceResult
    {
        public ServiceResultType ServiceResultType { get; set; }

        public string ServiceResultMessage { get; set; }

        public ServiceExceptionJson ServiceException { get; set; }
    }
}
