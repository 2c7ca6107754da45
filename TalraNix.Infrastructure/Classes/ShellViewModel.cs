/*
 * Abstract shell view model that holds the dependency container and the module, page and theme
 * managers. Navigation by page type passes through CanNavigate before it is handed to
 * PagesManager. An in-memory ApplicationProperties dictionary sits in front of PersistenceHelper
 * storage, and the token getters and setters use it as a cache. Service errors enter through
 * ActionDispatcher, which runs the matching handler and then raises LogEventRequested with a
 * property dictionary. Subclasses supply login and home navigation, the user, and the exception
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalraNix.Communication.Classes;
using TalraNix.Core.Enums;
using TalraNix.Core.Interfaces;
using TalraNix.Infrastructure.Enums;
using TalraNix.Infrastructure.Helpers;
using TalraNix.Infrastructure.Interfaces;
using TalraNix.UI.Classes;
using TalraNix.UI.CustomControls;
using TalraNix.UI.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using NavigationParameters = TalraNix.Infrastructure.Classes.NavigationParameters;
using Microsoft.Practices.Unity;

#pragma warning disable CS1591 // Ignorer les erreurs de documentation

namespace TalraNix.Infrastructure.Classes
{
    public abstract class ShellViewModel : NotifyPropertyChangedViewModel, IShellViewModel, IPersistentDataManager, IActionExceptions, IConnectedWithPing
    {
        /// <summary>
        /// Counts nested SetIsBusy(true) calls, so IsBusy clears only when matching false calls
        /// bring the count to zero or below.
        /// </summary>
        private int _isBusyCounter;
        private IConnectivityService _connectivityService;
        private NavigationMode _navigationMode;
        private bool _allowNavigatingToSameAsCurrentPage;
        private bool _isBusy;
        public event EventHandler CurrentPageChanged;
        public event EventHandler<LogEventArgs> LogEventRequested;
        public event EventHandler GlobalCallAuthorizedServiceCompleted;

        public IUnityContainer Container { get; set; }
        public ModulesManager ModulesManager { get; set; }
        public PagesManager PagesManager { get; set; }
        public ThemesManager ThemesManager { get; set; }

        public Dictionary<string, object> ApplicationProperties { get; set; }
        public IConnectivityService ConnectivityService
        {
            get
            {
                // Resolved lazily from DependencyService on first read unless a value has already
                // been assigned.
                if(_connectivityService == null)
                {
                    _connectivityService = DependencyService.Get<IConnectivityService>();
                }
                return _connectivityService;
            }
            set
            {
                _connectivityService = value;
            }
        }

        public NavigationMode NavigationMode
        {
            get
            {
                return _navigationMode;
            }
            set
            {
                SetField(ref _navigationMode, value);
                // Runs after SetField so that PagesManager always follows the mode stored here.
                PagesManager.NavigationMode = NavigationMode;
            }
        }

        public bool AllowNavigatingToSameAsCurrentPage
        {
            get
            {
                return _allowNavigatingToSameAsCurrentPage;
            }
            set
            {
                SetField(ref _allowNavigatingToSameAsCurrentPage, value);
            }
        }

        [Obsolete("Use IsBusy from BaseViewModel instead")]
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                SetField(ref _isBusy, value);
            }
        }

        protected ShellViewModel(IUnityContainer container, ModulesManager modulesManager, PagesManager pagesManager, ThemesManager themesManager)
        {
            Container = container;
            ModulesManager = modulesManager;
            PagesManager = pagesManager;
            // The field is still its default, NavigationMode.Normal, so PagesManager starts in
            // Normal mode.
            PagesManager.NavigationMode = NavigationMode;
            ThemesManager = themesManager;
            ApplicationProperties = new Dictionary<string, object>();

            // Forwards the manager's event with the manager as sender.
            PagesManager.CurrentPageChanged += PagesManager_CurrentPageChanged;
        }

        private void PagesManager_CurrentPageChanged(object sender, EventArgs e)
        {
            if(CurrentPageChanged != null)
            {
                CurrentPageChanged(sender, e);
            }
        }

        [Obsolete("Use SetIsBusy from BaseViewModel instead")]
        public void SetIsBusy(bool isBusy)
        {
            // Example: true, true, false leaves the counter at 1 and IsBusy true; one more false
            // brings it to 0 and sets IsBusy false.
            if (isBusy)
            {
                _isBusyCounter += 1;
                IsBusy = true;
            }
            else
            {
                _isBusyCounter -= 1;
                if (_isBusyCounter <= 0)
                {
                    IsBusy = false;
                }
            }
        }

        [Obsolete("Use ResetIsBusy from BaseViewModel instead")]
        public void ResetIsBusy()
        {
            _isBusyCounter = 0;
            IsBusy = false;
        }

        /// <summary>
        /// Returns true when the caller should push the page itself. Returns false when the request
        /// is refused or when this method has already performed the navigation under a singleton
        /// mode.
        /// </summary>
        public virtual bool CanNavigate(Type type, bool isModal, NavigationParameters parameters, bool animated)
        {
            if(!AllowNavigatingToSameAsCurrentPage)
            {
                // Refuses a request for the type already shown unless
                // AllowNavigatingToSameAsCurrentPage is set.
                if(PagesManager.NavigationPage != null && PagesManager.NavigationPage.CurrentPage != null && PagesManager.NavigationPage.CurrentPage.GetType() == type)
                {
                    return false;
                }
            }

            // With SingletonRemovingPrevious, a type already on the stack is reached by unwinding
            // back to it instead of pushing a new copy.
            if (NavigationMode == NavigationMode.SingletonRemovingPrevious && PagesManager.NavigationPage.Navigation.NavigationStack.Any(x => x.GetType() == type))
            {
                if (PagesManager.CurrentPage.GetType() == type)
                {
                    return false;
                }
                while (true)
                {
                    // Count - 2 is the page directly under the current one. Example: with stack A,
                    // B, C, D and a target of B, C is removed first; the stack becomes A, B, D,
                    // then B is found and NavigateToPrevious pops D.
                    var page = PagesManager.NavigationPage.Navigation.NavigationStack[PagesManager.NavigationPage.Navigation.NavigationStack.Count - 2];
                    if (page.GetType() == type)
                    {
                        NavigateToPrevious(isModal, parameters, animated);
                        // Uses the same parameters that a fresh push would have received.
                        if (PagesManager.CurrentPage.BindingContext is INavigated context)
                        {
                            context.NavigatedTo(parameters);
                        }
                        break;
                    }
                    else
                    {
                        // Pages between the target and the top are removed from the stack, and
                        // their contexts are notified with NavigatedFrom.
                        PagesManager.NavigationPage.Navigation.RemovePage(page);

                        if (page.BindingContext is INavigated context)
                        {
                            context.NavigatedFrom();
                        }
                    }
                }

                // Navigation has already happened here, so the caller must not push again.
                return false;
            }
            // With SingletonNotRemovingPrevious, the existing instance from PagesManager.Pages is
            // reused.
            if(NavigationMode == NavigationMode.SingletonNotRemovingPrevious && PagesManager.Pages.Any(x => x.GetType() == type))
            {
                if (PagesManager.CurrentPage.GetType() == type)
                {
                    return false;
                }
                var page = PagesManager.Pages.FirstOrDefault(x => x.GetType() == type);
                if(page != null)
                {
                    // Calls PagesManager directly, so CanNavigate is not entered a second time.
                    PagesManager.NavigateToPage(page, isModal, parameters, animated);
                    return false;
                }
            }

            return true;

        }

        public virtual void NavigateToDetailPage(Type page, NavigationParameters parameters = null)
        {
            // Detail navigation is checked as non-modal and animated.
            if (CanNavigate(page, false, parameters, true))
            {
                PagesManager.NavigateToDetailPage(page, parameters);
            }
        }

        public virtual void NavigateToPage(Type page, bool isModal = false, NavigationParameters parameters = null, bool animated = true)
        {
            if (CanNavigate(page, isModal, parameters, animated))
            {
                PagesManager.NavigateToPage(page, isModal, parameters, animated);
            }
        }

        public virtual void NavigateToPage(Page page, bool isModal = false, NavigationParameters parameters = null, bool animated = true)
        {
            if (CanNavigate(page.GetType(), isModal, parameters, animated))
            {
                PagesManager.NavigateToPage(page, isModal, parameters, animated);
            }
        }

        /// <summary>
        /// Content navigation skips CanNavigate, so the singleton and same-page rules do not apply.
        /// </summary>
        public virtual void NavigateToContent(Type content, NavigationParameters parameters = null, bool animated = true)
        {
            PagesManager.NavigateToContent(content, parameters, animated);
        }

        public virtual void NavigateToContent(GenericPageContentView content, NavigationParameters parameters = null, bool animated = true)
        {
            PagesManager.NavigateToContent(content, parameters, animated);
        }

        public virtual void NavigateToModulePage(string page, bool isModal = false, NavigationParameters parameters = null, bool animated = true)
        {
            // Type.GetType returns null for a name it cannot resolve; null matches no page, so the
            // checks then let the request through to PagesManager.
            if(CanNavigate(Type.GetType(page), isModal, parameters, animated))
            { 
                PagesManager.NavigateToModulePage(page, isModal, parameters, animated);
            }
        }

        public virtual void NavigateToModuleById(int id, bool isModal = false, NavigationParameters parameters = null, bool animated = true)
        {
            // Looks the module up through the container's ModulesManager rather than the
            // ModulesManager property.
            var module = Container.Resolve<ModulesManager>().Modules.FirstOrDefault(x => x.Id == id);
            if(module != null && module.StartPage != null)
            {
                if(CanNavigate(module.StartPage, isModal, parameters, animated))
                {
                    PagesManager.NavigateToPage(module.StartPage, isModal, parameters, animated);
                }
            }
            else
            {
                // Thrown both for an unknown id and for a module that has no StartPage.
                throw new Exception("TalraNix: module id unknown!");
            }   
        }

        public virtual void NavigateToModuleDetailPage(string page, NavigationParameters parameters = null)
        {
            if(CanNavigate(Type.GetType(page), false, parameters, true))
            {
                PagesManager.NavigateToModuleDetailPage(page, parameters);
            }
        }

        /// <summary>
        /// Defaults to animated false here, while IShellViewModel declares true; a caller gets the
        /// default of the type it calls through.
        /// </summary>
        public virtual void NavigateToPrevious(bool isModal = false, NavigationParameters parameters = null, bool animated = false)
        {
            PagesManager.NavigateToPrevious(isModal, parameters, animated);
        }

        public virtual void NavigateToRoot(NavigationParameters parameters = null)
        {
            PagesManager.NavigateToRoot(parameters);
        }

        public virtual void SetRootPage(Type page, bool addNavigationBar = true)
        {
            PagesManager.SetRootPage(page, addNavigationBar);
        }

        public virtual void SetRootPage(Page page, bool addNavigationBar = true)
        {
            PagesManager.SetRootPage(page, addNavigationBar);
        }

        public abstract void NavigateToHome();
        public abstract void NavigateToLogin();

        public virtual async Task ShowMessage(string title, string message, string OkButton = "OK")
        {
            // Does nothing when there is no current page to show the alert on.
            if(PagesManager != null && PagesManager.CurrentPage != null)
            {
                await PagesManager.CurrentPage.DisplayAlert(title, message, OkButton);
            }
        }

        public virtual async Task ShowOkCancelDialog(string title, string message, string OkButton = "Ok", string CancelButton = "Cancel", Action okMethod = null)
        {
            // The dialog is shown before okMethod is checked; okMethod runs only when the user
            // picks the OK button.
            if (PagesManager != null && PagesManager.CurrentPage != null && await PagesManager.CurrentPage.DisplayAlert(title, message, OkButton, CancelButton) && okMethod != null)
            {
                okMethod();
            }
        }

        [Obsolete("Use LoadPersistentPropertyAsync<T> instead")]
        public virtual T LoadPersistentProperty<T>(string key, T defaultValue = default)
        {
            // Blocks on the asynchronous helper's result.
            return PersistenceHelper.LoadPersistentProperty(key, defaultValue).Result;
        }

        [Obsolete("Use SavePersistentPropertyAsync instead")]
        public virtual void SavePersistentProperty(string key, object value)
        {
            PersistenceHelper.SavePersistentProperty(key, value).Wait();
        }

        public virtual void SetApplicationProperty(string key, object value)
        {
            // The indexer adds a new key or overwrites an existing one.
            ApplicationProperties[key] = value;
        }

        public virtual object GetApplicationProperty(string key)
        {
            // A missing key yields null instead of an exception.
            if (ApplicationProperties.ContainsKey(key))
            {
                return ApplicationProperties[key];
            }
            return null;
        }

        public virtual async Task<T> LoadPersistentPropertyAsync<T>(string key, T defaultValue = default, bool mustDecrypt = false)
        {
            return await PersistenceHelper.LoadPersistentPropertyAsync(key, defaultValue, mustDecrypt);
        }

        public virtual async Task<T> LoadPersistentPropertyFromFileAsync<T>(string key, T defaultValue = default, bool mustDecrypt = false)
        {
            return await PersistenceHelper.LoadPersistentPropertyFromFileAsync(key, defaultValue, mustDecrypt);
        }

        public virtual async Task SavePersistentPropertyAsync(string key, object value, bool mustEncrypt = false)
        {
            await PersistenceHelper.SavePersistentPropertyAsync(key, value, mustEncrypt);
        }

        public virtual async Task SavePersistentPropertyFromFileAsync(string key, object value, bool mustEncrypt = false)
        {
            await PersistenceHelper.SavePersistentPropertyFromFileAsync(key, value, mustEncrypt);
        }

        public abstract bool IsLoggedIn();
        public abstract T GetUser<T>();
        public abstract void SetUser<T>(T user);

        public int GetApplicationIdentifier()
        {
            // Returns the numeric identifier, whereas AppSpecificVisibilityBehavior compares the
            // string form.
            if (Application.Current is TalraNixApplication application)
            {
                return application.ApplicationIdentifier;
            }
            else
            {
                throw new Exception("Application is not a TalraNixApplication");
            }
        }

        [Obsolete("Use GetUserTokenAsync instead")]
        public virtual string GetUserToken(bool checkPersistentIfNull = true)
        {
            string token = GetApplicationProperty("UserToken") as string;
            // Memory is checked first; storage is read only when the cached token is null or empty
            // and checkPersistentIfNull is true. The value read, even null, is then cached.
            if (string.IsNullOrEmpty(token) && checkPersistentIfNull)
            {
                // Runs the load on a thread-pool task and blocks on it.
                token = Task.Run(() => LoadPersistentPropertyAsync<string>("UserToken")).Result;
                SetApplicationProperty("UserToken", token);
            }
            return token;
        }

        [Obsolete("Use SetUserTokenAsync instead")]
        public virtual async Task SetUserToken(string token, bool saveToPersistent = true)
        {
            SetApplicationProperty("UserToken", token);

            if (saveToPersistent)
            {
                await SavePersistentPropertyAsync("UserToken", token);
            }
        }

        public virtual async Task<string> GetUserTokenAsync(bool checkPersistentIfNull = true)
        {
            string token = GetApplicationProperty("UserToken") as string;
            // Same lookup as GetUserToken, but awaited instead of blocked on.
            if (string.IsNullOrEmpty(token) && checkPersistentIfNull)
            {
                token = await LoadPersistentPropertyAsync<string>("UserToken");
                SetApplicationProperty("UserToken", token);
            }
            return token;
        }

        public virtual async Task SetUserTokenAsync(string token, bool saveToPersistent = true)
        {
            // Memory is updated before the awaited save, so readers see the new token immediately.
            SetApplicationProperty("UserToken", token);

            if (saveToPersistent)
            {
                await SavePersistentPropertyAsync("UserToken", token);
            }
        }

        /// <summary>
        /// The base version always reports a connection; subclasses can override it with a real
        /// check.
        /// </summary>
        public virtual async Task<bool> IsConnectedWithPing()
        {
            return true;
        }

        /// <summary>
        /// Runs the handler for the action first, then logs. Example: UnauthorizedException with no
        /// exception logs only Action and CallingClass.
        /// </summary>
        public void ActionDispatcher(ExceptionActions action, string callingClass, Exception ex = null)
        {
            switch (action)
            {
                case ExceptionActions.NoConnexionException:
                    ActionNoConnexionException();
                    break;
                case ExceptionActions.ServiceException:
                    // A ServiceException action requires a ServiceException instance; otherwise
                    // the exception thrown here also skips the logging below.
                    if (ex is ServiceException)
                    {
                        ActionServiceException(ex as ServiceException);
                    }
                    else
                    {
                        throw new Exception("Exception must be a ServiceException with ExceptionActions type ServiceException");
                    }
                    break;
                case ExceptionActions.UnHandledException:
                    ActionUnHandledException(ex);
                    break;
                case ExceptionActions.UnauthorizedException:
                    ActionUnauthorizedException();
                    break;
                // Any other enum value is handled as an unhandled exception.
                default:
                    ActionUnHandledException(ex);
                    break;
            }

            // Message and InnerException are added only when present; Action and CallingClass are
            // always added.
            Dictionary<string, string> properties = new Dictionary<string, string>();
            if (ex != null)
            {
                properties.Add("Message", ex.Message);
            }
            properties.Add("Action", action.ToString());
            if (ex != null && ex.InnerException != null)
            {
                properties.Add("InnerException", ex.InnerException.Message);
            }
            properties.Add("CallingClass", callingClass);
            LogEvent(properties);
        }

        public abstract void ActionNoConnexionException();
        public abstract void ActionServiceException(ServiceException ex);
        public abstract void ActionUnHandledException(Exception ex);

        /// <summary>
        /// Clears both tokens in memory and storage before the login page is opened. Because the
        /// method is async void, callers cannot await it.
        /// </summary>
        public virtual async void ActionUnauthorizedException()
        {
            await SetUserTokenAsync(null);
            await SetRefreshTokenAsync(null);
            NavigateToLogin();
        }

        public virtual void LogEvent(IDictionary<string, string> properties)
        {
            if(LogEventRequested != null)
            {
                // Nothing is logged unless a handler is subscribed.
                LogEventRequested(this, new LogEventArgs()
                {
                    Properties = properties
                });
            }
        }

        [Obsolete("Use RefreshTokenAsync instead")]
        public virtual Communication.Models.LoginIdentityServiceResult RefreshToken()
        {
            // The base implementation always signals an unauthorized state.
            throw new Communication.Exceptions.UnauthorizedException();
        }

        public void RaiseGlobalCallAuthorizedServiceCompleted()
        {
            if(GlobalCallAuthorizedServiceCompleted != null)
            {
                // Raised with null event arguments.
                GlobalCallAuthorizedServiceCompleted(this, null);
            }
        }

        public virtual async Task<string> GetRefreshTokenAsync(bool checkPersistentIfNull = true)
        {
            // Same memory-then-storage lookup and caching as GetUserTokenAsync, under the
            // RefreshToken key.
            string refreshToken = GetApplicationProperty("RefreshToken") as string;
            if (string.IsNullOrEmpty(refreshToken) && checkPersistentIfNull)
            {
                refreshToken = await LoadPersistentPropertyAsync<string>("RefreshToken");
                SetApplicationProperty("RefreshToken", refreshToken);
            }
            return refreshToken;
        }

        public virtual async Task SetRefreshTokenAsync(string token, bool saveToPersistent = true)
        {
            SetApplicationProperty("RefreshToken", token);
            if (saveToPersistent)
            {
                await SavePersistentPropertyAsync("RefreshToken", token);
            }
        }

        /// <summary>
        /// The base version does nothing and completes immediately.
        /// </summary>
        public virtual Task CheckValidity()
        {
            return Task.CompletedTask;
        }

        public virtual Task<Communication.Models.LoginIdentityServiceResult> RefreshTokenAsync()
        {
            // The method is not async, so the exception is thrown to the caller directly instead
            // of through the returned task.
            throw new Communication.Exceptions.UnauthorizedException();
        }
    }
}
