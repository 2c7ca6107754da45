/*
 * Outcome of a call; Failure is 0, so it is the default.
 */
namespace TalraNix.Communication.Models
{
    public enum ServiceResultType
    {
        Failure,
        Success
    }
}
