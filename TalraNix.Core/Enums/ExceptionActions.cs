/*
 * Failure kinds that DataManager reports through IActionExceptions.ActionDispatcher.
 */
namespace TalraNix.Core.Enums
{
    public enum ExceptionActions
    {
        NoConnexionException,
        ServiceException,
        UnHandledException,
        UnauthorizedException
    }
}
