/*
 * Runs the startup screen: it restores language and country, registers shared data managers in the
 * Unity container, and then picks the first real page. NavigatedTo starts LoadScreen, which runs
 * SetLanguage and then InitManagers on a background task. It then hops back to the main thread for
 * LoadNext. SetLanguage fills _country, and LoadNext reads it to choose between onboarding and the
 * main MasterDetail page. The managers registered here as container singletons are resolved later
 * by other view models, such as FilterPageViewModel.
 */
using System;
using System.Threading.Tasks;
using CyviTec.Common.XForms.Architecture;
using CyviTec.Common.XForms.Classes;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Map.Views;
using CyviTec.Models;
using TalraNix.Core.Classes;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using Microsoft.Practices.Unity;
using Xamarin.Forms;
using System.Collections.Generic;
using CyviTec.Common.Constants;
using Xamarin.Forms.Internals;
using CyviTec.WhatsNew.Views;
using CyviTec.Views;
using CyviTec.Operations.Parking;
using CyviTec.Operations.Countries;
using CyviTec.News.Views;
using CyviTec.Operations.News;
using CyviTec.Common.Interfaces;
using TalraNix.Core.Interfaces;
using System.Reflection;
using System.Runtime.CompilerServices;
using CyviTec.SaveLocation.Views;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.ViewModels
{
    public class BusyPageModel : BaseViewModel
    {
        Model _model = new BusyModel();
        public Model Model { get => _model; }
        /// <summary>
        /// Loaded from persistent storage in SetLanguage. A null value means no country was saved,
        /// and LoadNext treats that as a first run.
        /// </summary>
        private Country _country;

        public BusyPageModel(IUnityContainer container, IShellViewModel shellViewModel) : base(container, shellViewModel)
        {

        }

        public override void LoadData(NavigationParameters navigationParameters)
        {
            
        }

        public override void NavigatedTo(NavigationParameters navigationParameters)
        {
            // The returned task is not awaited, so NavigatedTo returns at once while loading
            // continues in the background.
            LoadScreen();
        }

        async Task LoadScreen()
        {
            // Each step has its own empty catch. A failure in SetLanguage still lets InitManagers
            // run, and a failure in either still reaches LoadNext, so the app always leaves this
            // screen.
            _ = Task.Run(async () =>
            {
                try
                {
                    await SetLanguage();
                }
                catch (Exception)
                {
                }
                try
                {
                    await InitManagers();
                }
                catch (Exception)
                {
                }
                // LoadNext replaces pages and the root page, so it is moved from the pool thread
                // onto the UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    LoadNext();
                });
            });
        }

        async Task LoadNext()
        {
            // With no saved country the onboarding page is opened, with "IsOnboarding" set to
            // true.
            if (_country == null)
            {
                var navigationParameters = new NavigationParameters();
                navigationParameters.Parameters.Add("IsOnboarding", true);
                ShellViewModel.NavigateToPage(typeof(CyviTec.WhatsNew.Views.MainPage), false, navigationParameters);
            }
            else
            {
                //check token validity
                try
                {
                    // The call is not awaited, so the root page is set right after the refresh
                    // starts.
                    ShellViewModel.RefreshTokenAsync();

                    //go to main page
                    ShellViewModel.SetRootPage(new NavigationPage(ShellViewModel.Container.Resolve<MasterDetail>()));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Applies the saved language, falling back to the current one when nothing is stored. It
        /// then loads the saved country and publishes both, plus the news query parameters, as
        /// application properties.
        /// </summary>
        async Task SetLanguage()
        {
            TranslatorManager.ChangeLanguage(await ShellViewModel.LoadPersistentPropertyAsync("SettingsLanguage", TranslatorManager.GetLanguage()), ShellViewModel);
            var parameters = new Dictionary<object, object>();
            // The language string is read back after ChangeLanguage, so it reflects the language
            // just applied.
            var language = TranslatorManager.GetLanguageString();
            parameters.Add("Language", language.ToUpper());
            _country = await ShellViewModel.LoadPersistentPropertyAsync("Country", default(Country));
            if (_country != null) 
            {
                // "Country" is added to the news parameters only when a country exists, so the
                // dictionary holds just "Language" on a first run.
                parameters.Add("Country", _country.ISO);
            }
            ShellViewModel.SetApplicationProperty("SettingsLanguage", language.ToUpper());
            // The country is stored even when null, so later GetApplicationProperty("Country")
            // calls see null rather than an old value.
            ShellViewModel.SetApplicationProperty("Country", _country);
            ShellViewModel.SetApplicationProperty("NewsParametersKey", parameters);
        }



        /// <summary>
        /// Creates a DataManager for each of parkings, countries and news, and registers each as a
        /// singleton in the container. It then awaits the translation data and signals that
        /// translations are ready.
        /// </summary>
        public async Task InitManagers()
        {
            // Beyond the parking call and storage key, this manager is also given the name of a
            // bundled JSON resource and the assembly holding ModuleConstants.
            var parkingManager = new DataManager<IList<Parking>>(() => ParkingOperations.GetParkings(TranslatorManager.GetLanguageString()), ShellViewModel as IPersistentDataManager, "ParkingsList", false, "CyviTec.Common.JsonData.ParkingDetailsList.json", typeof(ModuleConstants).GetTypeInfo().Assembly);
            Container.RegisterInstance(parkingManager, new ContainerControlledLifetimeManager());
            // Loading is started but not awaited. The parking and country fetches run while the
            // translation data is awaited below.
            parkingManager.GetData(false, false, null);
            var countryManager = new DataManager<IList<Country>>(() => CountriesOperations.GetCountries(TranslatorManager.GetLanguageString()), ShellViewModel as IPersistentDataManager, "CountriesList", false);
            Container.RegisterInstance(countryManager, new ContainerControlledLifetimeManager());
            countryManager.GetData(false, false, null);
            // The news manager is registered but not loaded here, unlike the parking and country
            // managers.
            var newsManager = new DataManager<IList<CyviTec.DataTransferObjects.DTO.News>>(() => NewsOperations.GetNews(null, ShellViewModel), ShellViewModel as IPersistentDataManager, "NewsList", false);
            Container.RegisterInstance(newsManager, new ContainerControlledLifetimeManager());
            // RaiseTranslationReady runs only after the translation data load finishes, and only
            // when nothing before it has thrown.
            await (Xamarin.Forms.Application.Current as Common.Interfaces.ITranslationDataManager).TranslationDataManager.GetData(false, false, null);
            ((MyShellViewModel)ShellViewModel).RaiseTranslationReady();
        }
    }
}
