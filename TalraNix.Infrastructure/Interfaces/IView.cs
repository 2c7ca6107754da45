/*
 * Links a view to its view model through a settable ViewModel property.
 */
#pragma warning disable CS1591 // Ignorer les erreurs de documentation

namespace TalraNix.Infrastructure.Interfaces
{
    public interface IView
    {
        IViewModel ViewModel { get; set; }
    }
}
