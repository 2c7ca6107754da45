/*
 * Keeps one cached value of type T that can come from three sources: a persistent file store, a
 * service call, and a JSON resource embedded in an assembly. The constructor starts loading the
 * stored copy at once. GetData waits for that load, then calls the service in the foreground,
 * refreshes it in the background, or keeps what it has, and falls back to the embedded JSON when
 * nothing else produced a value. Service results raise DataUpdated and are written back to storage
 * under the same key. Failures go to an IActionExceptions handler when one is available.
 */
using TalraNix.Communication.Exceptions;
using TalraNix.Core.Enums;
using TalraNix.Core.Helpers;
using TalraNix.Core.Interfaces;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace TalraNix.Core.Classes
{
    public class DataManager<T> : IDataManager<T>
    {
        string _key;
        Func<Task<T>> _serviceCallTask;
        IPersistentDataManager _persistentDataManager;
        bool _mustUseEncryption;
        string _localJsonPath;
        Assembly _localJsonAssembly;
        T _data;
        /// <summary>
        /// Held so that GetData can await the constructor's load; if that load faulted, the
        /// exception is rethrown there.
        /// </summary>
        Task _persistentLoad;

        /// <summary>
        /// May stay null; failures that the caller's callback does not receive are then dropped.
        /// </summary>
        IActionExceptions _actionExceptions;

        public event EventHandler DataUpdated;

        /// <summary>
        /// Setting Data directly neither saves the value nor raises DataUpdated.
        /// </summary>
        public T Data { get => _data; set => _data = value; }

        public DataManager(Func<Task<T>> serviceCallTask, IPersistentDataManager persistentDataManager,
            string key, bool mustUseEncryption = false, string localJsonPath = null, Assembly localJsonAssembly = null,
            IActionExceptions actionExceptions = null)
        {
            _persistentDataManager = persistentDataManager;
            // An explicit handler wins. Otherwise the persistent manager is reused when it also
            // implements IActionExceptions, and PerformServiceCall can then find an IToken on it.
            if (actionExceptions != null)
            {
                _actionExceptions = actionExceptions;
            }
            else if (persistentDataManager != null && persistentDataManager is IActionExceptions)
            {
                _actionExceptions = persistentDataManager as IActionExceptions;
            }
            _serviceCallTask = serviceCallTask;
            // For example, key "profile" becomes "profile_data", and a null key gives just
            // "_data".
            _key = key + "_data";
            _mustUseEncryption = mustUseEncryption;
            _localJsonPath = localJsonPath;
            _localJsonAssembly = localJsonAssembly;
            // Not awaited here. persistentDataManager must be non-null, or the returned task
            // faults and GetData rethrows the NullReferenceException when it awaits it.
            _persistentLoad = UpdatDataFromPersistent();
        }

        async Task UpdatDataFromPersistent()
        {
            var data = await _persistentDataManager.LoadPersistentPropertyFromFileAsync<T>(_key, default(T), _mustUseEncryption);
            // A stored default (null or the value type's zero) never overwrites data already in
            // memory.
            if (data != null && !data.Equals(default(T)))
            {
                Data = data;
            }
        }

        public async Task<T> GetData(bool mustWaitServiceCall, bool mustWaitSave = false, Action<Exception> serviceCallTaskExceptionAction = null, bool mustRefreshIfDataAlready = true)
        {
            // The saved data started loading in the constructor; it must not land after a newer answer.
            await _persistentLoad;
            // Data is still empty and the caller will wait for the service, so the store is read
            // once more before deciding.
            if (Data == null || Data.Equals(default(T)))
            {
                if (mustWaitServiceCall)
                {
                    await UpdatDataFromPersistent();
                }
            }
            // The foreground call runs when there is no data or the caller asked to wait. For
            // example, empty data with mustWaitServiceCall false still calls and waits, while
            // present data with it false takes the background branch.
            if ((Data == null || Data.Equals(default(T))) || mustWaitServiceCall)
            {
                if (_serviceCallTask != null)
                {
                    try
                    {
                        // The service is reached only when the persistent manager also implements
                        // IConnectedWithPing and its ping returns true; every other case is
                        // treated as offline.
                        var connectedWithPing = _persistentDataManager as IConnectedWithPing;
                        if (connectedWithPing != null && await connectedWithPing.IsConnectedWithPing())
                        {
                            Data = await PerformServiceCall();
                        }
                        else
                        {
                            throw new NoConnexionException();
                        }
                        // A null result clears Data, skips the event and the save, and leads to
                        // the embedded JSON fallback below.
                        if (Data != null)
                        {
                            if (DataUpdated != null)
                            {
                                // Handlers receive the new data as sender and null event args.
                                DataUpdated.Invoke(Data, null);
                            }
                            if (mustWaitSave)
                            {
                                await SaveData(Data);
                            }
                            else
                            {
                                // Not awaited, so GetData returns before the write finishes;
                                // SaveData swallows its own errors.
                                SaveData(Data);
                            }
                        }
                    }
                    catch (UnauthorizedException)
                    {
                        if (_actionExceptions != null)
                        {
                            _actionExceptions.ActionDispatcher(ExceptionActions.UnauthorizedException, GetType().ToString());
                        }
                    }
                    catch (NoConnexionException)
                    {
                        if (_actionExceptions != null)
                        {
                            _actionExceptions.ActionDispatcher(ExceptionActions.NoConnexionException, GetType().ToString());
                        }
                    }
                    catch (Communication.Classes.ServiceException ex)
                    {
                        if (_actionExceptions != null)
                        {
                            _actionExceptions.ActionDispatcher(ExceptionActions.ServiceException, GetType().ToString(), ex);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (serviceCallTaskExceptionAction != null)
                        {
                            serviceCallTaskExceptionAction.Invoke(ex);
                        }
                        else
                        {
                            if (_actionExceptions != null)
                            {
                                _actionExceptions.ActionDispatcher(ExceptionActions.UnHandledException, GetType().ToString(), ex);
                            }
                        }
                    }
                }
            }
            else
            {
                // Data is present and no wait was asked: it is returned now and refreshed without
                // awaiting.
                if (_serviceCallTask != null & mustRefreshIfDataAlready)
                {
                    CallServiceInBackground(serviceCallTaskExceptionAction);
                }
            }
            // Embedded JSON is the last resort, and its result is neither saved nor announced
            // through DataUpdated. A wrong resource name makes the stream null, and the
            // StreamReader constructor then throws out of GetData.
            if (Data == null || Data.Equals(default(T)))
            {
                if (_localJsonPath != null && _localJsonAssembly != null)
                {
                    using (Stream stream = _localJsonAssembly.GetManifestResourceStream(_localJsonPath))
                    {
                        var serializer = new JsonSerializer();
                        using (var sr = new StreamReader(stream))
                        {
                            using (var jsonTextReader = new JsonTextReader(sr))
                            {
                                Data = serializer.Deserialize<T>(jsonTextReader);
                            }
                        }
                    }
                }
            }
            return Data;
        }

        /// <summary>
        /// Runs the service call. On UnauthorizedException, when the exception handler is also an
        /// IToken, it refreshes once, stores the new access and refresh tokens, and retries once,
        /// letting any failure of the retry propagate. Without an IToken, or with a null refresh
        /// result, the original exception is rethrown for the caller to map.
        /// </summary>
        private async Task<T> PerformServiceCall()
        {
            try
            {
                return await _serviceCallTask.Invoke();
            }
            catch (UnauthorizedException)
            {
                if (_actionExceptions != null)
                {
                    var token = _actionExceptions as IToken;
                    if (token != null)
                    {
                        var refreshToken = await token.RefreshTokenAsync();
                        if (refreshToken != null)
                        {
                            await token.SetUserTokenAsync(refreshToken.access_token);
                            await token.SetRefreshTokenAsync(refreshToken.refresh_token);
                            return await _serviceCallTask.Invoke();
                        }
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// Background variant used when data is already present. It has no ping check and no null
        /// check, so even a null result raises DataUpdated and is saved. Errors other than
        /// UnauthorizedException, including service and connection errors, go to the caller's
        /// callback or to the handler as unhandled.
        /// </summary>
        async Task CallServiceInBackground(Action<Exception> serviceCallTaskExceptionAction = null)
        {
            try
            {
                Data = await PerformServiceCall();
                if (DataUpdated != null)
                {
                    DataUpdated.Invoke(Data, null);
                }
                await SaveData(Data);
            }
            catch (UnauthorizedException)
            {
                if (_actionExceptions != null)
                {
                    _actionExceptions.ActionDispatcher(ExceptionActions.UnauthorizedException, GetType().ToString());
                }
            }
            catch (Exception ex)
            {
                if (serviceCallTaskExceptionAction != null)
                {
                    serviceCallTaskExceptionAction.Invoke(ex);
                }
                else
                {
                    if (_actionExceptions != null)
                    {
                        _actionExceptions.ActionDispatcher(ExceptionActions.UnHandledException, GetType().ToString(), ex);
                    }
                }
            }
        }

        /// <summary>
        /// Writes through the file store under the derived key with the configured encryption flag.
        /// Any exception is caught and discarded, so callers cannot tell whether the write
        /// happened.
        /// </summary>
        public async Task SaveData(T data)
        {
            try
            {
                await _persistentDataManager.SavePersistentPropertyFromFileAsync(_key, data, _mustUseEncryption);
            }
            catch { }
        }

        /// <summary>
        /// Clears the in-memory value and stores the default, so a later constructor load leaves
        /// Data empty.
        /// </summary>
        public async Task ResetData()
        {
            Data = default(T);
            await SaveData(Data);
        }

        /// <summary>
        /// Forces a foreground service call and waits for its save; the result is kept only in
        /// Data.
        /// </summary>
        public async Task RefreshData()
        {
            await GetData(true, true);
        }
    }
}
