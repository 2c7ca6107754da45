/*
 * Receives failures from DataManager. ActionDispatcher gets the failure kind and the reporting
 * type's name, plus the exception for service and unhandled errors.
 */
using TalraNix.Communication.Classes;
using TalraNix.Core.Enums;
using System;

namespace TalraNix.Core.Interfaces
{
    public interface IActionExceptions
    {
        void ActionDispatcher(ExceptionActions action, string callingClass, Exception ex = null);

        void ActionUnHandledException(Exception ex);

        void ActionServiceException(ServiceException ex);

        void ActionNoConnexionException();

        void ActionUnauthorizedException();
    }
}
