/*
 * Common base for screen logic that adds nested busy tracking, change-notified state and wrappers
 * around server calls. Each wrapper marks both this object and the shared ShellViewModel busy,
 * checks connectivity, runs the call and, on an unauthorized failure, refreshes the tokens through
 * ShellViewModel and retries once. Other failures go to the caller's callbacks when given,
 * otherwise to the overridable Action* methods, which forward to ShellViewModel.ActionDispatcher.
 * Every wrapper ends by clearing busy and raising a local and then a global completion notice. The
 * constructor calls LoadData at once, so the container must resolve NavigationParameters.
 */
using TalraNix.Communication.Classes;
using TalraNix.Communication.Exceptions;
using TalraNix.Core.Enums;
using TalraNix.Infrastructure.Interfaces;
using TalraNix.UI.Classes;
using TalraNix.UI.Interfaces;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace TalraNix.Infrastructure.Classes
{
    public abstract class BaseViewModel : NotifyPropertyChangedViewModel, INavigated, IViewModel, IValidationViewModel, IDisposable
    {
        /// <summary>
        /// Counts the SetIsBusy(true) calls still open, so overlapping operations keep IsBusy true
        /// until the last one ends. ResetIsBusy forces it back to zero.
        /// </summary>
        private int _isBusyCounter;
        /// <summary>
        /// Each screen implements this. It is called once, from the base constructor, with the
        /// NavigationParameters that the container resolves.
        /// </summary>
        public abstract void LoadData(NavigationParameters navigationParameters);

        /// <summary>
        /// Raised with null event args at the end of every CallAuthorizedService and
        /// CallAuthorizedServiceAsync run, whatever the outcome, after busy has been cleared.
        /// </summary>
        public event EventHandler LocalCallAuthorizedServiceCompleted;

        #region Disposing Stuff

        // Track whether Dispose has been called.
        private bool disposed;

        // Dispose() calls Dispose( true ).
        public void Dispose()
        {
            Dispose(true);

            // Take this object off the finalization queue and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        // The bulk of the clean-up code is implemented in Dispose( bool )
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (disposed)
                return;
            
            // Only the flag is set here. Overrides release their own resources and receive
            // disposing false when reached from the finalizer, and the flag turns every call after
            // the first into a no-op.
            disposed = true;
        }

        /// <summary>
        /// Runs only when Dispose was never called, because Dispose suppresses finalization.
        /// </summary>
        ~BaseViewModel()
        {
            Dispose(false);
        }

        #endregion Disposing Stuff

        #region Properties
        /// <summary>
        /// The Unity Container
        /// </summary>
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// The ShellViewModel are injected in the constructor class
        /// </summary>
        public IShellViewModel ShellViewModel { get; set; }
            
        /// <summary>
        /// The parent viewmodel
        /// </summary>
        public BaseViewModel ParentViewModel { get; set; }
        
        private bool _isBusy;
        /// <summary>
        /// This property indicates if the view is allowed to be interacted with
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                SetField(ref _isBusy, value, "IsBusy");
            }
        }

        /// <summary>
        /// This variable store the model state errors
        /// </summary>
        private IList<ValidationError> _validationErrors;
        /// <summary>
        /// SetField compares with the default equality, which for a list means reference equality.
        /// Adding to or removing from the same list raises nothing; assigning a new list raises
        /// ValidationErrors.
        /// </summary>
        public IList<ValidationError> ValidationErrors {
            get
            {
                return _validationErrors;
            }
            set
            {
                SetField(ref _validationErrors, value, "ValidationErrors");
            }
        }

        private bool _mustReloadData;
        /// <summary>
        /// This variable if true, the screen will have to be reloaded the next time it is reopened
        /// </summary>
        public bool MustReloadData
        {
            get
            {
                return _mustReloadData;
            }
            set
            {
                SetField(ref _mustReloadData, value, "MustReloadData");
            }
        }

        private string _title;
        /// <summary>
        /// The title of the viewmodel
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                SetField(ref _title, value, "Title");
            }
        }
        #endregion
        
        /// <summary>
        /// LoadData runs at the end of this constructor, before any derived constructor body, so it
        /// can rely only on Container and ShellViewModel set here. When the container comes from
        /// TalraNixApplication.Run, NavigationParameters is a singleton there, so every screen
        /// receives the same instance.
        /// </summary>
        protected BaseViewModel(IUnityContainer container, IShellViewModel shellViewModel)
        {
            Container = container;
            ShellViewModel = shellViewModel;

            //Call LoadData during the construction of a Page
            LoadData(container.Resolve<NavigationParameters>());
        }

        #region Busy methods
        /// <summary>
        /// This method *ADD* le completion to the stack of completion in process to block the screen
        /// </summary>
        /// <param name="isBusy"></param>
        public void SetIsBusy(bool isBusy)
        {
            // Example with two overlapping calls: the counter goes 1, then 2. It drops to 1 when
            // the first ends, so the screen stays busy. It drops to 0 when the second ends, which
            // clears IsBusy.
            if (isBusy)
            {
                _isBusyCounter++;
                IsBusy = true;
            }
            else
            {
                _isBusyCounter--;
                if (_isBusyCounter <= 0)
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Method to power reset busy
        /// </summary>
        public void ResetIsBusy()
        {
            // Clears all nesting at once, for cases where the matching SetIsBusy(false) calls will
            // not arrive. ShellViewModel's own busy state is left as it is.
            _isBusyCounter = 0;
            IsBusy = false;
        }
        #endregion

        #region Exception handling

        /// <summary>
        /// This methods handles the NoConnexionException
        /// </summary>
        public virtual void ActionNoConnexionException()
        {
            // Each Action* method passes this object's runtime type name so the dispatcher can
            // tell which screen failed. A screen overrides one of them to replace the shell-level
            // handling for itself only.
            ShellViewModel.ActionDispatcher(ExceptionActions.NoConnexionException, this.GetType().ToString(), null);
        }

        /// <summary>
        /// This methods handles the UnauthorizeException
        /// </summary>
        public virtual void ActionUnauthorizedException()
        {
            ShellViewModel.ActionDispatcher(ExceptionActions.UnauthorizedException, this.GetType().ToString(), null);
        }

        /// <summary>
        /// This methods handles the ServiceException
        /// </summary>
        /// <param name="ex"></param>
        public virtual void ActionServiceException(ServiceException ex)
        {
            ShellViewModel.ActionDispatcher(ExceptionActions.ServiceException, this.GetType().ToString(), ex);

        }

        /// <summary>
        /// This methods handles unhandled exceptions
        /// </summary>
        /// <param name="ex"></param>
        public virtual void ActionUnHandledException(Exception ex)
        {
            ShellViewModel.ActionDispatcher(ExceptionActions.UnHandledException, this.GetType().ToString(), ex);
        }

        #endregion

        /// <summary>
        /// When there is no connection, a message is shown and serviceCall is never invoked. A
        /// BusinessException shows its ErrorCode, or ServiceExceptionMessage when ErrorCode is
        /// null, and then goes to the callback. Any other exception reaches only the callback and
        /// is dropped when none is given.
        /// </summary>
        [Obsolete("CallAuthorizedService should be called instead")]
        public async void CallService(Func<Task> serviceCall, Action<Exception> notHandledExceptionAction = null, bool mustCheckConnection = true)
        {
            // Call service in a function to handle JWT Expired
            try
            {
                SetIsBusy(true);
                ShellViewModel.SetIsBusy(true);

                if (mustCheckConnection && !ShellViewModel.ConnectivityService.IsConnected())
                {
                    await ShellViewModel.ShowMessage("No connection", "Please check your internet connection!", "Ok");
                    return;
                }

                await serviceCall();
            }
            catch (BusinessException e)
            {
                await ShellViewModel.ShowMessage("Attention",
                    (e.ErrorCode != null) ? e.ErrorCode : e.ServiceExceptionMessage, "Ok");
                if (notHandledExceptionAction != null)
                    notHandledExceptionAction(e);
            }
            catch (Exception e)
            {
                if (notHandledExceptionAction != null)
                    notHandledExceptionAction(e);
            }
            finally
            {
                SetIsBusy(false);
                ShellViewModel.SetIsBusy(false);
            }
        }

        /// <summary>
        /// When mustSetIsBusy is false, the call runs without blocking the screen. Both the busy
        /// start and the busy end are guarded by this flag, so the counter stays paired.
        /// </summary>
        public virtual async Task CallAuthorizedService(Func<Task> serviceCall, bool mustSetIsBusy = true, bool mustExecuteActionIfNoConnexion = true, Action<Exception> notHandledExceptionAction = null, Action notConnectionAction = null, Action<ServiceException> serviceExceptionAction = null)
        {
            // Call service in a function to handle JWT Expired
            try
            {
                try
                {
                    if(mustSetIsBusy)
                    {
                        SetIsBusy(true);
                        ShellViewModel.SetIsBusy(true);
                    }

                    // The || short-circuits, so the ping is tried only when the platform reports a
                    // connection. Either check failing becomes a NoConnexionException, which the
                    // catch below handles like a failure from the call itself.
                    if (!ShellViewModel.ConnectivityService.IsConnected() || !await ShellViewModel.IsConnectedWithPing())
                        throw new NoConnexionException();

                    await serviceCall();
                }
                catch (UnauthorizedException)
                {
                    try
                    {
                        // The call is retried once after a refresh. A null refresh result, a throw
                        // from the refresh, or any exception from the retried call (including a
                        // second unauthorized one) all end in ActionUnauthorizedException and
                        // bypass the caller's callbacks.
                        var result = await ShellViewModel.RefreshTokenAsync();

                        if (result == null)
                        {
                            ActionUnauthorizedException();
                        }
                        else
                        {
                            // Both tokens are stored before the retry, so a retried call that
                            // reads them from ShellViewModel gets the refreshed values.
                            await ShellViewModel.SetUserTokenAsync(result.access_token, true);
                            await ShellViewModel.SetRefreshTokenAsync(result.refresh_token, true);
                            await serviceCall();
                        }
                    }
                    catch
                    {
                        ActionUnauthorizedException();
                    }
                }
                catch (NoConnexionException)
                {
                    // A supplied notConnectionAction always wins. mustExecuteActionIfNoConnexion
                    // only decides whether the default handler runs when no action is supplied.
                    if (notConnectionAction != null)
                        notConnectionAction();
                    else
                    {
                        if (mustExecuteActionIfNoConnexion)
                            ActionNoConnexionException();
                    }
                }
                catch (ServiceException ex)
                {
                    if (serviceExceptionAction != null)
                        serviceExceptionAction(ex);
                    else
                        ActionServiceException(ex);
                }
                catch (Exception ex)
                {
                    // Clauses are tried in order and the first match wins, so this catch-all must
                    // stay last. As in the other branches, a caller callback replaces the default
                    // handler instead of running alongside it.
                    if(notHandledExceptionAction != null)
                        notHandledExceptionAction(ex);
                    else
                        ActionUnHandledException(ex);
                }
            }
            finally
            {
                // Runs after every path, including a throw from a callback or handler above, so
                // busy is released and completion is announced even then.
                if (mustSetIsBusy)
                {
                    SetIsBusy(false);
                    ShellViewModel.SetIsBusy(false);
                }

                if (LocalCallAuthorizedServiceCompleted != null)
                    LocalCallAuthorizedServiceCompleted(this, null);

                ShellViewModel.RaiseGlobalCallAuthorizedServiceCompleted();
            }
        }
        
        /// <summary>
        /// Same flow as CallAuthorizedService, but it returns the call's result. Every handled
        /// failure falls through to the final return false, so a false result means either a failed
        /// call or a call that itself returned false.
        /// </summary>
        public virtual async Task<bool> CallAuthorizedServiceAsync(Func<Task<bool>> serviceCall, bool mustSetIsBusy = true, bool mustExecuteActionIfNoConnexion = true, Action<Exception> notHandledExceptionAction = null, Action notConnectionAction = null, Action<ServiceException> serviceExceptionAction = null)
        {
            // Call service in a function to handle JWT Expired
            try
            {
                try
                {
                    if (mustSetIsBusy)
                    {
                        SetIsBusy(true);
                        ShellViewModel.SetIsBusy(true);
                    }

                    if (!ShellViewModel.ConnectivityService.IsConnected() || ! await ShellViewModel.IsConnectedWithPing())
                        throw new NoConnexionException();

                    return await serviceCall();
                }
                catch (UnauthorizedException)
                {
                    try
                    {
                        var result = await ShellViewModel.RefreshTokenAsync();

                        if (result == null)
                        {
                            ActionUnauthorizedException();
                        }
                        else
                        {
                            await ShellViewModel.SetUserTokenAsync(result.access_token, true);
                            await ShellViewModel.SetRefreshTokenAsync(result.refresh_token, true);
                            // The retry's value is returned directly. If the retry throws, the
                            // catch below reports unauthorized and the method returns false.
                            return await serviceCall();
                        }
                    }
                    catch
                    {
                        ActionUnauthorizedException();
                    }
                }
                catch (NoConnexionException)
                {
                    if (notConnectionAction != null)
                        notConnectionAction();
                    else
                    {
                        if (mustExecuteActionIfNoConnexion)
                            ActionNoConnexionException();
                    }
                }
                catch (ServiceException ex)
                {
                    if (serviceExceptionAction != null)
                        serviceExceptionAction(ex);
                    else
                        ActionServiceException(ex);
                }
                catch (Exception ex)
                {
                    if (notHandledExceptionAction != null)
                        notHandledExceptionAction(ex);
                    else
                        ActionUnHandledException(ex);
                }
            }
            finally
            {
                // The finally also runs when a value is returned from inside the try, so busy is
                // cleared before the caller receives the result.
                if (mustSetIsBusy)
                {
                    SetIsBusy(false);
                    ShellViewModel.SetIsBusy(false);
                }

                if (LocalCallAuthorizedServiceCompleted != null)
                    LocalCallAuthorizedServiceCompleted(this, null);

                ShellViewModel.RaiseGlobalCallAuthorizedServiceCompleted();
            }

            return false;
        }

        #region INavigated
        /// <summary>
        /// Empty hooks that screens override to react to navigation. Parameters are passed only on
        /// arrival.
        /// </summary>
        public virtual void NavigatedTo(NavigationParameters navigationParameters)
        {

        }
        public virtual void NavigatedFrom()
        {
            
        }
        #endregion
        
    }
}
