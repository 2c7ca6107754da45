/*
 * Error kinds; Standard is 0, so it is the default for new exceptions.
 */
namespace TalraNix.Communication.Classes
{
    public enum ServiceExceptionType
    {
        Standard,
        Business,
        Validation
    }
}
