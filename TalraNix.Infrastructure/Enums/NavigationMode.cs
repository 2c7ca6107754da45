/*
 * Selects how ShellViewModel.CanNavigate treats a page type that is already open.
 */
#pragma warning disable CS1591 // Ignorer les erreurs de documentation
namespace TalraNix.Infrastructure.Enums
{
    public enum NavigationMode
    {
        Normal,
        SingletonRemovingPrevious,
        SingletonNotRemovingPrevious
    }
}
