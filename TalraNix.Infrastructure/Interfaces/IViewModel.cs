/*
 * Contract for page view models: each receives the container, the shell view model and a parent,
 * and LoadData takes navigation parameters; MustReloadData flags a reload.
 */
using Microsoft.Practices.Unity;
using TalraNix.Infrastructure.Classes;

#pragma warning disable CS1591 // Ignorer les erreurs de documentation

namespace TalraNix.Infrastructure.Interfaces
{
    public interface IViewModel : INotifyPropertyChangedViewModel
    {
        IUnityContainer Container { get; set; }
        IShellViewModel ShellViewModel { get; set; }
        BaseViewModel ParentViewModel { get; set; }
        bool MustReloadData { get; set; }
        void LoadData(NavigationParameters navigationParameters);
    }
}
