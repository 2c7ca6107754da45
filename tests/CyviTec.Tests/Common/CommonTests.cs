/*
 * The jobs of the shared libraries for the app: translations in the chosen language, the car-park
 * distances and images of the lists, the search panel's template, the P-card pop-up's buttons and
 * the filter pop-ups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CyviTec.Common.Constants;
using CyviTec.Common.Enums;
using CyviTec.Common.EventArguments;
using CyviTec.Common.Utils;
using CyviTec.Common.XForms.Classes;
using CyviTec.Common.XForms.Converters;
using CyviTec.Common.XForms.CustomControls;
using CyviTec.Common.XForms.Helpers;
using CyviTec.Common.XForms.ViewModels;
using CyviTec.Common.XForms.Views;
using CyviTec.DataTransferObjects.DTO;
using Microsoft.Practices.Unity;
using TalraNix.Core.Classes;
using TalraNix.Infrastructure.Classes;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;
using Language = CyviTec.Common.Language;
using Platform = XamarinFormsPlatform.Platform;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.Tests.Common
{
    public class CommonTests
    {
        /// <summary>
        /// xUnit builds a new instance of this class for every test, so every test starts its own
        /// CommonApp.
        /// </summary>
        private readonly CommonApp _app = Platform.Start(() => new CommonApp());
        /// <summary>
        /// The cast holds because CommonApp.RegisterShellViewModel registers CommonShell.
        /// </summary>
        private CommonShell Shell => (CommonShell)TalraNixApplication.ShellViewModel;

        [Fact]
        public async Task TranslationsFollowTheChosenLanguageWhichIsPersisted()
        {
            TranslatorManager.ChangeLanguage((int)Language.EN, Shell);
            // Read on the UI thread as pages do: the first read loads the texts without coming back to it.
            Assert.Equal("WARNING", Platform.Invoke(() => new TranslateUpperCaseExtension { Text = "Warning" }.ProvideValue(null)));

            TranslatorManager.ChangeLanguage((int)Language.FR, Shell);
            Assert.Equal("Attention", await TranslatorManager.GetTranslation("Warning"));
            // Both the static translator and the framework translator set by SetTranslatorManager
            // answer with the French text.
            Assert.Equal("Attention", TalraNixApplication.TranslatorManager.GetTranslation("Warning"));
            Assert.Equal("fr", TranslatorManager.GetLanguageString());
            // Switching to French also stored 2 as the SettingsLanguage property of the shell.
            Assert.Equal(2, await Shell.LoadPersistentPropertyAsync("SettingsLanguage", -1));

            // A language without its own text shows the English one.
            TranslatorManager.ChangeLanguage((int)Language.IT, Shell);
            // The entry has only TextEN, so the Italian lookup returns that text.
            Assert.Equal("P-card car parks", await TranslatorManager.GetTranslation("PopupFilterPcardTitle"));
        }

        [Fact]
        public async Task UnloadedTextsMissingKeysAndUnknownLanguagesFallBack()
        {
            var service = _app.Service;
            // The DataManager loader calls this delegate, so the load itself fails.
            _app.Service = () => throw new InvalidOperationException("server down");
            TranslatorManager.ChangeLanguage((int)Language.FR, Shell);
            // The answer is "Warning", which is both the key and its English text.
            Assert.Equal("Warning", await TranslatorManager.GetTranslation("Warning"));

            // A later lookup loads the texts.
            _app.Service = service;
            // This lookup reloads through the restored delegate, because the loader reads Service
            // at call time.
            Assert.Equal("Attention", await TranslatorManager.GetTranslation("Warning"));
            // A key that is not in the list comes back unchanged.
            Assert.Equal("NoSuchKey", await TranslatorManager.GetTranslation("NoSuchKey"));
            // A label bound to a key not loaded yet shows no text.
            Assert.Equal("", new LanguageKeyToLabelTextConverter().Convert(null, typeof(string), null, null));

            // 42 matches no language. The language string falls back to "en", and 0 is persisted.
            TranslatorManager.ChangeLanguage(42, Shell);
            Assert.Equal("en", TranslatorManager.GetLanguageString());
            Assert.Equal(0, await Shell.LoadPersistentPropertyAsync("SettingsLanguage", -1));
        }

        [Fact]
        public async Task CarParksGetTheirDistanceFromTheUserAndTheirListImage()
        {
            // The app's fallback list, read as the car-park data manager reads it.
            var parkings = await new DataManager<List<Parking>>(null, Shell, Guid.NewGuid().ToString(), false,
                "CyviTec.Common.JsonData.ParkingDetailsList.json", typeof(ModuleConstants).Assembly).GetData(false);

            // From the point 51.2, 4.4 this fills in the distance and image of each car park. The
            // true flag picks the images checked at 277.
            ParkingPropertiesHelper.AddParkingProperties(parkings, new Position(51.2, 4.4), true);

            // nearest holds the same objects as parkings, so the second call at 279 also changes
            // what nearest shows.
            var nearest = parkings.OrderBy(p => p.DistanceParkingAsDouble).ToList();
            Assert.Equal(new[] { "Groenplaats", "Grand-Place", "Opéra", "Berlin Hauptbahnhof" }, nearest.Select(p => p.Name));
            Assert.InRange(nearest[1].DistanceParkingAsDouble, 39.2, 39.4);
            // DistanceAsString is the double as text followed by " km".
            Assert.Equal(nearest[1].DistanceParkingAsDouble + " km", nearest[1].DistanceAsString);
            Assert.Equal(new[] { "parkingpin_pcard.png", "parkingpin_pcard.png", "parkingpin.png", "parkingRed_db_pcard.png" }, nearest.Select(p => p.Image));

            // With false, Berlin Hauptbahnhof gets parkingRed_pcard.png instead of
            // parkingRed_db_pcard.png.
            ParkingPropertiesHelper.AddParkingProperties(parkings, new Position(51.2, 4.4), false);
            Assert.Equal("parkingRed_pcard.png", nearest[3].Image);
        }

        [Fact]
        public void SearchPanelShowsTheHostsResultsAndHandsOverTheChosenOne()
        {
            var parking = new Parking { nameField = "Groenplaats" };
            Parking chosen = null;
            var openings = new List<SearchEventArgs>();
            EventHandler<SearchEventArgs> opened = (sender, e) => openings.Add(e);
            PopUpUtils.OpenSearchEvent += opened;
            Platform.Invoke(() =>
            {
                // The anonymous binding context provides just the two properties the control binds
                // to.
                var search = new SearchControl
                {
                    BindingContext = new
                    {
                        SearchResultList = new ObservableCollection<SearchResult> { parking },
                        ItemSelectedCommand = new Command<Parking>(p => chosen = p)
                    }
                };
                // A tap on the closed bar asks the page to open the panel.
                ((TapGestureRecognizer)search.Descendants().OfType<BoxView>().Single().GestureRecognizers[0]).Command.Execute(null);

                // Opening the view directly makes the result list visible.
                search.OpenSearchView();
                var results = search.Descendants().OfType<CollectionView>().Single();
                Assert.True(results.IsVisible);
                Assert.Same(parking, results.ItemsSource.Cast<object>().Single());
                // Setting SelectedItem hands the parking to ItemSelectedCommand, which stores it
                // in chosen.
                results.SelectedItem = parking;
            });
            PopUpUtils.OpenSearchEvent -= opened;

            // Exactly one request was raised, the one from the tap on the bar, and it asks for the
            // typing state.
            Assert.Equal(SearchState.TypeSearch, openings.Single().State);
            Assert.Same(parking, chosen);
        }

        [Fact]
        public void PCardPopupLeadsToRegisterAndLogin()
        {
            Platform.Invoke(() =>
            {
                // BE is a country where the subscribe button is offered.
                Shell.SetApplicationProperty("Country", new Country { ISO = "BE" });
                var viewModel = TalraNixApplication.Container.Resolve<PCardPopupViewModel>();
                viewModel.RedirectTo = "MyPCard";
                var popup = new PCardPopup(viewModel);
                // Both commands go through Shell.NavigateToModulePage, which CommonShell only
                // records. The register page comes first, then the login page.
                popup.FindByName<Button>("SubscribeButton").Command.Execute(null);
                popup.FindByName<Button>("LoginButton").Command.Execute(null);

                Assert.Equal(new[] { "CyviTec.Account.Views.RegisterPage, CyviTec.Account", "CyviTec.Account.Views.LoginPage, CyviTec.Account" },
                    Shell.ModulePages.Select(p => p.Page));
                // The login navigation passes RedirectTo under the key LoginRedirectKey.
                Assert.Equal("MyPCard", Shell.ModulePages[1].Parameters.Parameters["LoginRedirectKey"]);

                // Where the P-card is not sold, the pop-up only offers to log in.
                Shell.SetApplicationProperty("Country", new Country { ISO = "IT" });
                // A null Parent means the named button was never added to the pop-up's tree.
                Assert.Null(new PCardPopup(viewModel).FindByName<Button>("SubscribeButton").Parent);
            });
        }

        [Fact]
        public void FilterPopUpsShowTheirTextsOpenTheirLinkAndCloseOnTheirPage()
        {
            TranslatorManager.ChangeLanguage((int)Language.EN, Shell);
            var grid = Platform.Invoke(() =>
            {
                var page = new GenericPage { Content = new Grid { Children = { new FilterPCardPopup(), new FilterDbPopup() } } };
                // The pop-ups are put on a shown page, and WaitIdle lets the UI thread finish
                // loading them before the checks.
                Shell.SetRootPage(page, false);
                return (Grid)page.Content;
            });
            Platform.WaitIdle();
            Platform.Invoke(() =>
            {
                var pCardPopup = (FilterPCardPopup)grid.Children[0];
                Assert.Equal(new[] { "P-card car parks", "Only car parks that take the P-card" }, pCardPopup.Descendants().OfType<Label>().Select(l => l.Text));
                // The first button stays hidden, and the content is fully opaque.
                Assert.False(pCardPopup.Descendants().OfType<Button>().First().IsVisible);
                Assert.Equal(1, pCardPopup.Content.Opacity);

                var dbPopup = (FilterDbPopup)grid.Children[1];
                dbPopup.ViewModel.OpenUrlCommand.Execute(null);
                // Platform.OpenedUris records each opened link, and the last one is checked.
                Assert.Equal(new Uri("https://www.operator-de.example/de-DE/"), Platform.OpenedUris.Last());
                dbPopup.ViewModel.MaCommande.Execute(null);
                // After the DB pop-up's command the grid has no children left, so both pop-ups are
                // gone from the page.
                Assert.Empty(grid.Children);
            });
        }
    }
}
