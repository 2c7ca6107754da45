/*
 * Application entry class. It sets up the framework runtime and registers the shell view model,
 * one shared HttpClient and eight feature modules in the Unity container, then opens on the busy
 * page. It exposes a lazily built manager for non-content translations. It turns incoming app
 * links into deep-link data and asks the shell to show the QR view. It also registers this
 * install's persistent GUID with the notification backend, along with language, country and OS
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using CyviTec.Common.Services;
using CyviTec.Common.XForms.Classes;
using CyviTec.Common.XForms.Helpers;
using CyviTec.Common.XForms.Interfaces;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Operations.TranslationsNonContent;
using CyviTec.ViewModels;
using TalraNix.Core.Classes;
using TalraNix.Core.Helpers;
using TalraNix.Core.Interfaces;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using TalraNix.UI;
using Microsoft.Practices.Unity;
using Xamarin.Forms;
using CyviTec.Common.Interfaces;
using CyviTec.Views;
using CyviTec.Operations;

namespace CyviTec
{
    public class App : TalraNixApplication, ITranslationDataManager, IPushNotificationApplication
    {
        #region Attributes

        /// <summary>
        /// InitTranslations runs only on the first read of TranslationDataManager, so the shell
        /// view model it captures must exist by then.
        /// </summary>
        private readonly Lazy<DataManager<IList<TranslationNonContent>>> _translationManager =
            new Lazy<DataManager<IList<TranslationNonContent>>>(InitTranslations);

        public event EventHandler PushNotificationSubscriptionRequested;

        #endregion

        #region Properties

        /// <summary>
        /// Reads always return the single lazy instance; the empty setter leaves that instance in
        /// place.
        /// </summary>
        public DataManager<IList<TranslationNonContent>> TranslationDataManager
        {
            get { return _translationManager.Value; }
            set { }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The identifier is passed both as a number and as text, so 7 becomes (7, "7").
        /// </summary>
        public App(int applicationIdentifier) : base(applicationIdentifier, applicationIdentifier.ToString())
        {
            // Both static initializations run before Run(), so they are ready before any startup
            // work.
            TalraNix.UI.XForms.Init();

            CyviTec.Common.XForms.Classes.TranslatorManager.Init();

            Run();
        }

        #endregion

        #region Overrides of TalraNixApplication

        public override void RegisterShellViewModel()
        {
            // ContainerControlledLifetimeManager makes the shell view model a singleton for this
            // container.
            Container.RegisterType<IShellViewModel, MyShellViewModel>(new ContainerControlledLifetimeManager());
        }

        public override void RegisterTypes()
        {
            // One HttpClient instance is shared by every resolution.
            Container.RegisterInstance(new HttpClient(), new ContainerControlledLifetimeManager());
        }

        public override void RegisterModules(ModulesManager ModulesManager)
        {
            // Each module is registered as a container singleton before the modules manager
            // receives it, so every resolution of a module type yields the same object.
            Container.RegisterType(typeof(Feedback.Module), new ContainerControlledLifetimeManager());
            Container.RegisterType(typeof(Map.Module), new ContainerControlledLifetimeManager());
            Container.RegisterType(typeof(News.Module), new ContainerControlledLifetimeManager());
            Container.RegisterType(typeof(PriceSimulator.Module), new ContainerControlledLifetimeManager());
            Container.RegisterType(typeof(SaveLocation.Module), new ContainerControlledLifetimeManager());
            Container.RegisterType(typeof(WhatsNew.Module), new ContainerControlledLifetimeManager());
            Container.RegisterType(typeof(Settings.Module), new ContainerControlledLifetimeManager());
            Container.RegisterType(typeof(Account.Module), new ContainerControlledLifetimeManager());

            ModulesManager.RegisterModule(typeof(Feedback.Module));
            ModulesManager.RegisterModule(typeof(Map.Module));
            ModulesManager.RegisterModule(typeof(News.Module));
            ModulesManager.RegisterModule(typeof(PriceSimulator.Module));
            ModulesManager.RegisterModule(typeof(SaveLocation.Module));
            ModulesManager.RegisterModule(typeof(WhatsNew.Module));
            ModulesManager.RegisterModule(typeof(Settings.Module));
            ModulesManager.RegisterModule(typeof(Account.Module));
        }

        public override void SetTranslatorManager()
        {
            TranslatorManager = new AppTranslatorManager();
        }

        public override void InitializeShell()
        {
            // The busy page is shown first, before any feature page.
            ShellViewModel.NavigateToPage(typeof(BusyPage));
        }

        #endregion

        #region Private methods

        private static DataManager<IList<TranslationNonContent>> InitTranslations()
        {
            return new DataManager<IList<TranslationNonContent>>(() =>
            {
                // The string key appears to name the stored copy; the delegate fetches fresh data
                // through TranslationsNonContentOperations.
                return TranslationsNonContentOperations.GetTranslationsNonContent();
            }, ShellViewModel as IPersistentDataManager, "TranslationsNonContent");
        }

        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            if (uri != null)
            {
                // For "?country=FR&pcardNumber=123", Country becomes "FR" and PCardNumber becomes
                // "123"; a missing key yields null.
                var parsedURI = System.Web.HttpUtility.ParseQueryString(uri.Query);
                // The deep-link data is stored before RaiseShowQr, so the QR handler can read it.
                ContextHelper.DeepLinkData =  new DeepLink(){ 
                    Country = parsedURI.Get("country"),
                    PCardNumber = parsedURI.Get("pcardNumber")
                };
                (ShellViewModel as IQRViewModel).RaiseShowQr();
            }

        }

        #endregion

        #region Push notifications

        /// <summary>
        /// Gets a unique identifier for the app instance
        /// </summary>
        private static async Task<string> GetGuid()
        {
            // A key is saved only after a successful connected registration in RegisterGuid, so
            // until then each call returns a new GUID.
            var guidKey = await ShellViewModel.LoadPersistentPropertyAsync<string>("GuidKey");

            if (guidKey == null)
            {
                guidKey = Guid.NewGuid().ToString();
            }

            return guidKey;
        }

        /// <summary>
        /// Gets a unique identifier for the app instance
        /// </summary>
        public static Task<string> GetGuidOrNull()
        {
            // Unlike GetGuid, this never creates a key; it only returns what is already stored.
            return ShellViewModel.LoadPersistentPropertyAsync<string>("GuidKey");
        }

        /// <summary>
        /// async void means callers cannot await it, and the catch below ignores any failure.
        /// Nothing is sent or saved while offline.
        /// </summary>
        public static async void RegisterGuid()
        {
            try
            {
                var guidKey = await GetGuid();

                if (ShellViewModel.ConnectivityService.IsConnected())
                {
                    await NotificationsOperations.RegisterGuid(guidKey);

                    // The key is saved only after the server accepts it, so a failed registration
                    // is retried with a new GUID next time.
                    await ShellViewModel.SavePersistentPropertyAsync("GuidKey", guidKey);

                    Dictionary<object, object> parameters = new Dictionary<object, object>();

                    //Language
                    String sCurrentLanguage = CyviTec.Common.XForms.Classes.TranslatorManager.GetLanguageString();

                    // The language is upper-cased, so "en" is sent as "EN".
                    parameters.Add("Language", sCurrentLanguage.ToUpper());

                    //Country
                    var country = await ShellViewModel.LoadPersistentPropertyAsync<Country>("Country");

                    if (country != null)
                    {
                        // Country is sent only if one was stored, and it is also copied into the
                        // application properties.
                        parameters.Add("Country", country.ISO);
                        ShellViewModel.SetApplicationProperty("Country", country);
                    }

                    // Mobile Operating System
                    if (Device.OS == TargetPlatform.iOS)
                    {
                        parameters.Add("OS", "iOS");
                    }
                    else
                    {
                        // Every platform other than iOS is reported as "Android".
                        parameters.Add("OS", "Android");
                    }

                    await NotificationsOperations.SendCustomParameters(guidKey, parameters);
                }
            }
            catch (Exception)
            {
            }
        }

        public void RaisePushNotificationSubscriptionRequest()
        {
            // The null check skips the call when nothing is subscribed; the handler receives null
            // event args.
            if (PushNotificationSubscriptionRequested != null)
            {
                PushNotificationSubscriptionRequested(this, null);
            }
        }

        #endregion
    }
}
