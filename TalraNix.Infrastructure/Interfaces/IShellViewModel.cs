/*
 * Contract for the shell view model that ShellViewModel implements. It covers managers and
 * container access, navigation by type, instance, module name or id, alerts, persistent and
 * in-memory properties, user and token access, and the exception dispatch and logging events.
 * Default parameter values come from the type a call is made through, and some values here differ
 * from the class: NavigateToPrevious defaults to animated true here, and ShowMessage defaults its
 * button to "Ok". NavigateToModuleById declares no defaults here, so every argument must be
 * supplied when it is called through this interface.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalraNix.Communication.Classes;
using TalraNix.Core.Enums;
using TalraNix.Core.Interfaces;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Enums;
using TalraNix.UI.CustomControls;
using TalraNix.UI.Services;
using Xamarin.Forms;
using NavigationParameters = TalraNix.Infrastructure.Classes.NavigationParameters;
using Microsoft.Practices.Unity;

#pragma warning disable CS1591 // Ignorer les erreurs de documentation

namespace TalraNix.Infrastructure.Interfaces
{
    public interface IShellViewModel : INotifyPropertyChangedViewModel, IToken
    {
        event EventHandler GlobalCallAuthorizedServiceCompleted;
        event EventHandler<LogEventArgs> LogEventRequested;
        void LogEvent(IDictionary<string, string> properties);

        event EventHandler CurrentPageChanged;
        IUnityContainer Container { get; set; }
        ModulesManager ModulesManager { get; set; }
        PagesManager PagesManager { get; set; }
        ThemesManager ThemesManager { get; set; }

        IConnectivityService ConnectivityService { get; set; }
        Dictionary<string, object> ApplicationProperties { get; set; }
        bool AllowNavigatingToSameAsCurrentPage { get; set; }

        NavigationMode NavigationMode { get; set; }

        /// <summary>
        /// Backs the counted busy state kept by SetIsBusy and ResetIsBusy.
        /// </summary>
        bool IsBusy { get; set; }
        void SetIsBusy(bool isBusy);
        void ResetIsBusy();

        void NavigateToDetailPage(Type page, NavigationParameters parameters = null);
        void NavigateToPage(Type page, bool isModal = false, NavigationParameters parameters = null, bool animated = true);
        void NavigateToPage(Page page, bool isModal = false, NavigationParameters parameters = null, bool animated = true);
        void NavigateToModulePage(string page, bool isModal = false, NavigationParameters parameters = null, bool animated = true);
        /// <summary>
        /// All four arguments are required when calling through this interface.
        /// </summary>
        void NavigateToModuleById(int id, bool isModal, NavigationParameters parameters, bool animated);
        void NavigateToModuleDetailPage(string page, NavigationParameters parameters = null);
        /// <summary>
        /// Callers through this interface get animated true, while callers through ShellViewModel
        /// get false.
        /// </summary>
        void NavigateToPrevious(bool isModal = false, NavigationParameters parameters = null, bool animated = true);
        void NavigateToRoot(NavigationParameters parameters = null);
        void SetRootPage(Type page, bool addNavigationBar = true);
        void SetRootPage(Page page, bool addNavigationBar = true);
        void NavigateToHome();
        void NavigateToLogin();
        void NavigateToContent(Type content, NavigationParameters parameters = null, bool animated = true);

        void NavigateToContent(GenericPageContentView content, NavigationParameters parameters = null, bool animated = true);
        Task ShowMessage(string title, string message, string OkButton = "Ok");
        Task ShowOkCancelDialog(string title, string message, string OkButton = "Ok", string CancelButton = "Cancel", Action okMethod = null);

        /// <summary>
        /// Kept for older callers; the asynchronous overload below is the supported path.
        /// </summary>
        [Obsolete("LoadPersistentProperty is deprecated, please use LoadPersistentPropertyAsync instead.")]
        T LoadPersistentProperty<T>(string key, T defaultValue = default);
        Task<T> LoadPersistentPropertyAsync<T>(string key, T defaultValue = default, bool mustDecrypt = false);

        [Obsolete("SavePersistentProperty is deprecated, please use SavePersistentPropertyAsync instead.")]
        void SavePersistentProperty(string key, object value);
        Task SavePersistentPropertyAsync(string key, object value, bool mustEncrypt = false);

        Task<T> LoadPersistentPropertyFromFileAsync<T>(string key, T defaultValue = default, bool mustDecrypt = false);

        Task SavePersistentPropertyFromFileAsync(string key, object value, bool mustEncrypt = false);

        object GetApplicationProperty(string key);
        void SetApplicationProperty(string key, object value);

        bool IsLoggedIn();
        Task<bool> IsConnectedWithPing();

        int GetApplicationIdentifier();
        T GetUser<T>();
        void SetUser<T>(T user);
        /// <summary>
        /// The synchronous getter blocks until any storage read finishes.
        /// </summary>
        string GetUserToken(bool checkPersistentIfNull = true);
        Task SetUserToken(string token, bool saveToPersistent = true);
        /// <summary>
        /// Runs the handler for the action, then raises LogEventRequested.
        /// </summary>
        void ActionDispatcher(ExceptionActions action, string callingClass, Exception ex = null);
        void ActionNoConnexionException();
        void ActionServiceException(ServiceException ex);
        void ActionUnHandledException(Exception ex);
        void ActionUnauthorizedException();
        void RaiseGlobalCallAuthorizedServiceCompleted();
        Task CheckValidity();
    }
}
