/*
 * Stores and loads values as JSON, optionally encrypted through the shell view model cast to
 * IPersistentDataManager. On Windows, and for the FromFile methods on every platform, each key
 * becomes a file named key + ".txt" in a Settings folder under local storage. Elsewhere the JSON
 * string is kept in the cross-platform settings store under the key. Loads fall back to the
 * supplied default when nothing is stored. Error handling differs by method: some swallow
 * failures, one retries once and then rethrows, and LoadPersistentPropertyAsync lets them
 * propagate.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using TalraNix.Core.Helpers;
using TalraNix.Core.Interfaces;
using TalraNix.Infrastructure.Classes;
using Newtonsoft.Json;
using PCLStorage;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;

namespace TalraNix.Infrastructure.Helpers
{
    public static class PersistenceHelper
    {
        private static Plugin.Settings.Abstractions.ISettings AppSettings
        {
            get { return Plugin.Settings.CrossSettings.Current; }
        }

        /// <summary>
        /// Reads the raw text from the platform store, decrypts it when asked, then deserializes it
        /// to T. There is no try/catch, so I/O, decryption and JSON errors reach the caller.
        /// Decryption must match how the value was saved, otherwise the stored text goes to the
        /// JSON parser unchanged.
        /// </summary>
        public static async Task<T> LoadPersistentPropertyAsync<T>(string key, T defaultValue = default(T), bool mustDecrypt = false)
        {
            if (Device.OS == TargetPlatform.Windows)
            {

                IFolder rootFolder = FileSystem.Current.LocalStorage;
                // Each level is checked before it is opened, so a missing folder or file falls
                // through to defaultValue instead of throwing.
                ExistenceCheckResult folderexist = await rootFolder.CheckExistsAsync("Settings").ConfigureAwait(false);
                if (folderexist == ExistenceCheckResult.FolderExists)
                {
                    IFolder folder = await rootFolder.GetFolderAsync("Settings").ConfigureAwait(false);
                    ExistenceCheckResult fileexist = await folder.CheckExistsAsync(key + ".txt").ConfigureAwait(false);

                    if (fileexist == ExistenceCheckResult.FileExists)
                    {
                        IFile fileToRead = await folder.GetFileAsync(key + ".txt").ConfigureAwait(false);

                        if (fileToRead != null)
                        {
                            string jsonContent = await fileToRead.ReadAllTextAsync().ConfigureAwait(false);

                            if (mustDecrypt)
                            {
                                jsonContent = await jsonContent.DecryptString(TalraNixApplication.ShellViewModel as IPersistentDataManager).ConfigureAwait(false);
                            }

                            return JsonConvert.DeserializeObject<T>(jsonContent);
                        }
                    }
                }
            }
            else
            {
                string JSONContent = AppSettings.GetValueOrDefault(key, string.Empty);
                // An empty string is the default passed for a missing key, so an empty stored
                // value is also treated as absent.
                if (JSONContent != string.Empty)
                {
                    if (mustDecrypt)
                    {
                        JSONContent = await JSONContent.DecryptString(TalraNixApplication.ShellViewModel as IPersistentDataManager).ConfigureAwait(false);
                    }
                    return JsonConvert.DeserializeObject<T>(JSONContent);
                }
            }

            return defaultValue;
        }

        public static async Task<T> LoadPersistentPropertyFromFileAsync<T>(string key, T defaultValue = default(T), bool mustDecrypt = false)
        {
            try
            {

                IFolder rootFolder = FileSystem.Current.LocalStorage;
                // Existence is checked with System.IO on the combined path rather than through
                // PCLStorage. Any exception in the whole read is swallowed, so the caller gets
                // defaultValue.
                if (Directory.Exists(PortablePath.Combine(rootFolder.Path, "Settings")))
                {
                    IFolder folder = await rootFolder.GetFolderAsync("Settings").ConfigureAwait(false);
                    if (File.Exists(PortablePath.Combine(folder.Path, key + ".txt")))
                    {
                        IFile fileToRead = await folder.GetFileAsync(key + ".txt").ConfigureAwait(false);

                        if (fileToRead != null)
                        {
                            string jsonContent = await fileToRead.ReadAllTextAsync().ConfigureAwait(false);

                            if (mustDecrypt)
                            {
                                jsonContent = await jsonContent.DecryptString(TalraNixApplication.ShellViewModel as IPersistentDataManager);
                            }

                            return JsonConvert.DeserializeObject<T>(jsonContent);
                        }
                    }
                }
            }
            catch
            {
                //Do Not fail
            }
            return defaultValue;
        }

        /// <summary>
        /// Shortcut for an unencrypted load, with the same platform switch and exception behaviour
        /// as LoadPersistentPropertyAsync.
        /// </summary>
        public static async Task<T> LoadPersistentProperty<T>(string key, T defaultValue = default(T))
        {
            return await LoadPersistentPropertyAsync<T>(key, defaultValue).ConfigureAwait(false);
        }

        /// <summary>
        /// Serializes before encrypting, so the stored text is encrypted JSON. The load methods
        /// reverse this by decrypting first and then deserializing.
        /// </summary>
        public static async Task SavePersistentPropertyAsync(string key, object value, bool mustEncrypt)
        {
            // Any failure in serializing, encrypting or writing is discarded, so the caller cannot
            // tell whether the value was stored.
            try
            {
                string JSONContent = JsonConvert.SerializeObject(value);

                if (mustEncrypt)
                {
                    JSONContent = await JSONContent.EncryptString(TalraNixApplication.ShellViewModel as IPersistentDataManager).ConfigureAwait(false);
                }

                if (Device.OS == TargetPlatform.Windows)
                {
                    IFolder rootFolder = FileSystem.Current.LocalStorage;
                    // OpenIfExists reuses the Settings folder and ReplaceExisting overwrites the
                    // key's file, so each save replaces the previous value.
                    IFolder folder = await rootFolder.CreateFolderAsync("Settings", CreationCollisionOption.OpenIfExists).ConfigureAwait(false);
                    IFile fileToWriteTo = await folder.CreateFileAsync(key + ".txt", CreationCollisionOption.ReplaceExisting).ConfigureAwait(false);
                    await fileToWriteTo.WriteAllTextAsync(JSONContent).ConfigureAwait(false);
                }
                else
                {
                    AppSettings.AddOrUpdateValue(key, JSONContent);
                }
            }
            catch
            {
                //Do not fail
            }
        }

        /// <summary>
        /// Writes to the Settings file regardless of platform. If the first attempt throws, the
        /// whole save, including serialization and encryption, runs once more, and a second failure
        /// is rethrown.
        /// </summary>
        public static async Task SavePersistentPropertyFromFileAsync(string key, object value, bool mustEncrypt)
        {
            try
            {
                await ExecuteSaveFromFile(key, value, mustEncrypt).ConfigureAwait(false);
            }
            catch
            {
                try
                {
                    await ExecuteSaveFromFile(key, value, mustEncrypt).ConfigureAwait(false);
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Performs the same file write as the Windows branch of SavePersistentPropertyAsync, but
        /// without catching errors, so failures reach the retry logic in the caller.
        /// </summary>
        private static async Task ExecuteSaveFromFile(string key, object value, bool mustEncrypt)
        {
            string JSONContent = JsonConvert.SerializeObject(value);

            if (mustEncrypt)
            {
                JSONContent = await JSONContent.EncryptString(TalraNixApplication.ShellViewModel as IPersistentDataManager).ConfigureAwait(false);
            }

            IFolder rootFolder = FileSystem.Current.LocalStorage;
            IFolder folder = await rootFolder.CreateFolderAsync("Settings", CreationCollisionOption.OpenIfExists).ConfigureAwait(false);
            IFile fileToWriteTo = await folder.CreateFileAsync(key + ".txt", CreationCollisionOption.ReplaceExisting).ConfigureAwait(false);
            await fileToWriteTo.WriteAllTextAsync(JSONContent).ConfigureAwait(false);
        }

        public static async Task SavePersistentProperty(string key, object value)
        {
            try
            {
                // Saves without encryption; on non-Windows platforms the value goes to the
                // settings store, not a file.
                await SavePersistentPropertyAsync(key, value, false).ConfigureAwait(false);
            }
            catch
            {
                //Do not fail
            }
        }
    }
}
