/*
 * Implemented by page binding contexts, which CanNavigate notifies during singleton navigation:
 * NavigatedTo on arrival, NavigatedFrom on removal.
 */
using TalraNix.Infrastructure.Classes;

#pragma warning disable CS1591 // Ignorer les erreurs de documentation

namespace TalraNix.Infrastructure.Interfaces
{
    public interface INavigated
    {
        void NavigatedTo(NavigationParameters navigationParameters);

        void NavigatedFrom();
    }
}
