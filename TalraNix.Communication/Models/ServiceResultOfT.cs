/*
 * Adds the typed payload; the converter fills it with string text.
 */
namespace TalraNix.Communication.Models
{
    public class ServiceResult<T> : ServiceResult
    {
        public T ServiceResultData { get; set; }
    }
}
