/*
 * The feature modules used as a user uses them: what's new, news, price simulator, save location,
 * feedback and settings; then the error paths and the Dutch phone these jobs rest on.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Tests.Data;
using Microsoft.Practices.Unity;
using TalraNix.Core.Classes;
using TalraNix.Infrastructure.Classes;
using Xunit;
using XamarinFormsPlatform;

namespace CyviTec.Tests.App
{
    /// <summary>
    /// Tests run one simulated phone through the app's feature modules and read results from the
    /// screen text, from Platform's recorded errors and opened links, and from the data server's
    /// API. Some tests swap the shared HttpClient in the application container or change the
    /// default UI culture.
    /// </summary>
    public class FeaturesTests
    {
        [Fact]
        public void WhatsNewOnboardsToTheCountryChoiceAndShowsThePriceSimulatorCardOnlyForBelgium()
        {
            // On a first start no country is chosen yet, and What's new lacks the price-simulator
            // card. Three taps on next reach the last card, whose confirm leads to the country
            // choice.
            var user = new User();
            Assert.DoesNotContain("PRICE SIMULATOR", user.WaitFor("THE CAR PARK LOCATOR"));
            for (int card = 0; card < 3; card++)
                user.Tap("next.png");
            user.Tap("confirm.png");
            user.Tap("button Belgium");
            user.Tap("button Confirm");
            user.WaitFor("pin ");

            user.Do("menu");
            user.Tap("button What's new");
            // Opened from the menu after choosing Belgium, the cards include the price simulator
            // and offer no SKIP.
            Assert.Contains("PRICE SIMULATOR | ESTIMATED PRICE", user.WaitFor("THE CAR PARK LOCATOR"));
            Assert.DoesNotContain("SKIP", user.Screen);
            user.Tap("MAP");
            user.WaitFor("pin 101");
        }

        [Fact]
        public void NewsOfTheCountryOpenTheirLinkAndACountryWithoutNewsSaysSo()
        {
            var user = User.OnMainScreen("Belgium");
            user.Do("menu");
            user.Tap("button News");
            user.Tap("https://news.example/img/3.jpg");
            // The image's link goes to the platform's list of opened addresses, not to an in-app
            // page.
            Wait(() => Platform.OpenedUris.Contains(new Uri("https://news.example/be/en/new-app")));
            Assert.DoesNotContain("img/1.jpg", user.Screen);

            // A second first start, this time in Spain, which has no news.
            user = User.OnMainScreen("Spain");
            user.Do("menu");
            user.Tap("button News");
            user.WaitFor("There is no news for your country");
        }

        [Fact]
        public void PriceSimulatorGivesTheServersPriceOfTheChosenCarPark()
        {
            var user = User.OnMainScreen();
            user.Do("menu");
            user.Tap("button Price simulator");
            user.Tap("ESTIMATED PRICE");
            user.WaitFor("Please choose a car park");
            user.Answer("ok");

            // The error count is taken before the search is typed and cleared early. The count
            // must be unchanged once the list shows, so the early search raised nothing.
            int errors = Platform.Errors.Count;
            user.Tap("tap Choose a car park");
            TypeAndClearSearchAtOnce();   // before the car parks have loaded
            Assert.DoesNotContain("Opéra", user.WaitFor("Groenplaats"));
            Assert.Equal(errors, Platform.Errors.Count);
            user.Type("Search a car park", "xyz");
            user.WaitFor("No result");
            user.Type("Search a car park", "midi");
            user.Tap("| Gare du Midi");
            string tomorrow = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
            // Element numbers in screen order: index 0 is the arrival picker, index 1 the
            // departure picker, for both dates and times.
            int[] dates = Numbers(user, "] date "), times = Numbers(user, "] time ");
            user.Do($"time {times[0]} 10:00");   // a date picked after the time keeps the time
            user.Do($"date {dates[0]} {tomorrow}");
            user.Do($"date {dates[1]} {tomorrow}");
            user.Do($"time {times[1]} 09:00");
            user.Tap("ESTIMATED PRICE");
            // Arrival tomorrow at 10:00 and departure tomorrow at 09:00 is refused.
            user.WaitFor("The departure must be after the arrival");
            user.Answer("ok");
            user.Do($"time {times[1]} 13:30");
            user.Do($"date {dates[1]} {DateTime.Today.AddDays(2):yyyy-MM-dd}");
            user.Tap("ESTIMATED PRICE");
            // Arrival tomorrow at 10:00 and departure the next day at 13:30 is 27 h 30. That is
            // one day at 18.00 plus 3 h 30 rounded up to 4 hours at 2.50, so 28.00. The pattern
            // accepts either decimal separator.
            Assert.Matches(@"Gare du Midi\s+28[.,]0 €", user.WaitFor(" €"));   // a day at 18.00 and 4 started hours at 2.50

            // Another car park with no tariff on the server gives the no-price message instead of
            // an amount.
            user.Tap("button PRICE SIMULATOR");
            user.Tap("tap Gare du Midi");
            user.Tap("| Groenplaats");
            user.Tap("ESTIMATED PRICE");
            user.WaitFor("No price available");
            user.Tap("button MAP");

            // Opened from pin 101's card, the simulator starts with that car park already chosen.
            user.Do("pin 101");
            user.Tap("button Price simulator");
            user.WaitFor("tap Grand-Place");
            user.Tap("button MAP");
            user.WaitFor("pin 101");
        }

        [Fact]
        public void SavedLocationIsKeptAcrossStartsShownOnTheMapAndClearedWhenTheCarIsFound()
        {
            var user = User.OnMainScreen();
            user.Do("menu");
            user.Tap("button Save my location");
            user.Tap("SAVE MY LOCATION");
            user.WaitFor("Please choose a car park");
            user.Answer("ok");
            // As in the price simulator, the early typed-and-cleared search must add no platform
            // error before the full list appears.
            int errors = Platform.Errors.Count;
            user.Tap("CHOOSE A CAR PARK");
            TypeAndClearSearchAtOnce();   // before the car parks have loaded
            string list = user.WaitFor("Berlin Hauptbahnhof");
            Assert.Equal(errors, Platform.Errors.Count);
            // The list order puts these three car parks in this sequence.
            Assert.True(list.IndexOf("| Grand-Place") < list.IndexOf("| Gare du Midi") && list.IndexOf("| Gare du Midi") < list.IndexOf("| Opéra"));
            user.Tap("| Grand-Place");
            user.Tap("SAVE MY LOCATION");
            user.WaitFor("Please choose a level");
            user.Answer("ok");
            // The level picker's element number is looked up on the screen, and level 12 is
            // picked.
            user.Do($"pick {user.NumberOf("picker")} 12");
            user.Tap("CHOOSE A SYMBOL");
            user.Tap("picto3.png");
            user.Type("Spot number", "B42");
            user.Tap("SAVE MY LOCATION");
            user.Tap("button X");   // the P-card pop-up of a user without a P-card
            user.Tap("button MAP");
            // Pin descriptions include their image file. With a saved location, pin 101 shows a
            // different image.
            user.WaitFor("pin 101: Grand-Place |  | File: parkingGreen_pcard.png");

            // The saved location survives a restart: the restarted app shows the same pin image
            // and the saved spot number.
            var returning = new User(returning: true);
            returning.WaitFor("pin 101: Grand-Place |  | File: parkingGreen_pcard.png");
            returning.Do("menu");
            returning.Tap("button Save my location");
            Assert.Contains("B42", returning.WaitFor("Grand-Place"));
            returning.Tap("button EDIT");
            Assert.Contains("entry \"B42\"", returning.WaitFor("tap Grand-Place"));
            returning.Do("back");
            returning.Tap("I FOUND MY CAR");
            // I FOUND MY CAR restores the pin's ordinary image and clears the stored car location.
            returning.WaitFor("pin 101: Grand-Place |  | File: parkingpin_pcard.png");
            Assert.Null(User.Shell.GetApplicationProperty("CarLocation"));
        }

        [Fact]
        public void FeedbackWithAPhotoIsKeptByTheServerWithTheCountry()
        {
            string photo = Path.Combine(Path.GetTempPath(), "cyvitec-feedback.jpg");
            // A small image file is written, and its path is set in the environment variable
            // before the picture is chosen.
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            Environment.SetEnvironmentVariable("CYVITEC_PHOTO", photo);
            // A GUID makes the text unique, so Single below picks this run's feedback among all
            // the server holds.
            string text = "Handy app " + Guid.NewGuid().ToString("N");
            var user = User.OnMainScreen("France");
            user.Do("menu");
            user.Tap("button Feedback");
            user.Tap("CONFIRM");
            user.WaitFor("Please enter your e-mail address");
            user.Answer("ok");
            user.Type("E-mail", "ann.mail.example");
            user.Tap("CONFIRM");
            user.WaitFor("Invalid e-mail address");
            user.Answer("ok");
            // The address is padded with spaces, and the server record must hold it trimmed.
            user.Type("E-mail", " ann@mail.example ");
            user.Tap("CONFIRM");
            user.WaitFor("Please write your feedback");
            user.Answer("ok");
            bool offTheUiThread = false;
            // The handler is attached on the UI thread through Platform.Invoke. It records whether
            // any property change of the page's view model is raised off that thread while the
            // message is typed.
            Platform.Invoke(() => ((INotifyPropertyChanged)Platform.CurrentPage.BindingContext).PropertyChanged += (sender, e) => offTheUiThread |= Thread.CurrentThread != Platform.UiThread);
            TypeMessage(user, text);
            Assert.False(offTheUiThread);   // the placeholder is cleared on the UI thread
            user.Tap("ADD A PICTURE");
            user.Tap("button Choose a picture");
            user.WaitFor("Change the picture");
            user.Tap("CONFIRM");
            user.WaitFor("Thank you");

            var feedback = Api("/api/feedback/GetFeedbacks").AsArray().Single(f => (string)f["Text"] == text);
            Assert.Equal(("ann@mail.example", "FR"), ((string)feedback["Email"], (string)feedback["Iso"]));
            // The server keeps the picture as base64 of exactly the file's bytes.
            Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(photo)), (string)feedback["Image"]["Bytes"]);
            Environment.SetEnvironmentVariable("CYVITEC_PHOTO", null);
        }

        [Fact]
        public void SettingsSendTheConsentChangeTheCountryLoggingOutAndKeepTheLanguage()
        {
            var user = User.OnMainScreen();
            user.Do("menu");
            user.Tap("button My P-card");
            user.Tap("button SIGN IN");
            user.Type("Contract number", "BE100001");
            user.Type("Password", "Secret-1");
            user.Tap("tap SIGN IN");
            Wait(() => Platform.CurrentPage?.GetType().Name == "MyPCardPage");
            // Goes back at most three times, waiting for the UI to go idle after each step, and
            // stops once the map's main page is current.
            for (int back = 0; back < 3 && Platform.CurrentPage?.GetType().FullName != "CyviTec.Map.Views.MainPage"; back++, Idle())
                user.Do("back");   // to the map, past the sign-in page if it is still there
            string guid = null;
            // The registration GUID is persisted some time after start. It keys the server's
            // notification registration that the checks below read.
            Wait(() => (guid = User.Shell.LoadPersistentPropertyAsync<string>("GuidKey").Result) != null);

            user.Do("menu");
            user.Tap("button Settings");
            Assert.Contains("English", user.WaitFor("belgium.png | Belgium"));
            // Toggling the only switched-on switch sends the notifications refusal to the server.
            user.Do($"toggle {user.NumberOf("switch on")}");
            Wait(() => (bool?)Registration(guid)["AcceptNotifications"] == false);

            user.Tap("belgium.png");
            user.Tap("button Spain");
            user.Tap("button Confirm");
            user.WaitFor("pin 101");
            Wait(() => !user.Screen.Contains("news.example"));   // Spain has no news for the map's strip
            // Changing the country logs the user out, clearing the token, and moves the
            // registration to ES.
            Assert.Null(User.Shell.GetUserToken());
            Wait(() => (string)Registration(guid)["Country"] == "ES");
            user.Do("menu");
            user.Tap("button News");
            user.WaitFor("There is no news for your country");
            user.Do("back");

            user.Do("menu");
            user.Tap("button Settings");
            user.WaitFor("spain.png | Spain");
            user.Tap("tap English");
            // The current language carries a check mark. Tapping Français moves the mark, and
            // CONFIRM applies it.
            Assert.Contains("English | ✓", user.WaitFor("Français"));
            user.Tap("Français");
            user.WaitFor("Français | ✓");
            user.Tap("CONFIRM");
            user.WaitFor("Rechercher un parking");   // the map and the menu follow the new language at once
            user.Do("menu");
            user.WaitFor("Réglages");
            Wait(() => (string)Registration(guid)["Language"] == "FR");

            var returning = new User(returning: true);
            returning.WaitFor("Rechercher un parking");
            // After the restart the car-park data is loaded in French, as the facility names show.
            Wait(() => CarPark(101).Facilities[0].Name.TextToDisplay == "Ascenseur");
            returning.Do("menu");
            returning.Tap("button Réglages");
            Assert.Contains("Français", returning.WaitFor("Espagne"));
        }

        /// <summary>
        /// A failed call leaves the form as it was: no thank-you card, no price card, not busy; the
        /// feedback page tells why the send failed.
        /// </summary>
        [Fact]
        public void FailedCallsNeitherThankTheUserNorLeaveThePriceSimulatorBusy()
        {
            var user = User.OnMainScreen();
            // Registers, as a singleton in the application container, an HttpClient whose every
            // request fails, so the app's calls from here on go through it.
            TalraNixApplication.Container.RegisterInstance(new HttpClient(new Unreachable()), new ContainerControlledLifetimeManager());
            user.Do("pin 101");
            user.Tap("button Price simulator");
            user.Tap("ESTIMATED PRICE");
            // After waiting for the UI to go idle, the failed estimate must not leave the screen
            // marked busy.
            Idle();
            Assert.DoesNotContain("(busy)", user.Screen);
            user.Tap("button MAP");

            user.Do("menu");
            user.Tap("button Feedback");
            user.Type("E-mail", "ann@mail.example");
            TypeMessage(user, "Lost");
            user.Tap("CONFIRM");
            // The failed send raises an alert, answered here. The form stays open with its CONFIRM
            // button.
            user.Answer("ok");   // the reason the send failed
            Assert.DoesNotContain("Thank you", user.Screen);
            Assert.Contains("CONFIRM", user.Screen);

            // The handler is swapped for one whose reply reports a service exception, and its
            // message must reach the user.
            TalraNixApplication.Container.RegisterInstance(new HttpClient(new Refusing()), new ContainerControlledLifetimeManager());
            user.Tap("CONFIRM");
            user.WaitFor("The feedback is refused");   // the server's reason is told
            user.Answer("ok");
            Assert.DoesNotContain("Thank you", user.Screen);
        }

        /// <summary>
        /// A phone in Dutch (Netherlands): the countries are named in Dutch, and the language page,
        /// whose list lacks that language, marks no other one that a confirm would switch to.
        /// </summary>
        [Fact]
        public void DutchPhoneSeesDutchCountryNamesAndKeepsItsLanguage()
        {
            // The default UI culture is saved and restored in finally, so later tests run in the
            // culture they started with.
            var culture = CultureInfo.DefaultThreadCurrentUICulture;
            CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("nl-NL");
            try
            {
                var user = new User();
                user.Tap("SKIP");
                // On a Dutch phone the country buttons carry Dutch names.
                Assert.Contains("button Frankrijk", user.WaitFor("button Nederland"));
                user.Tap("button Nederland");
                user.Tap("button Confirm");
                user.WaitFor("pin ");
                user.Do("menu");
                user.Tap("button Settings");
                user.Tap("Nederlands (Nederland)");
                // Dutch is missing from the language list, so no entry shows a check mark.
                Assert.DoesNotContain("✓", user.WaitFor("Deutsch"));
                user.Tap("CONFIRM");
                user.Do("back");
                user.WaitFor("Nederlands (Nederland)");
                // After CONFIRM and back, the app language stays the phone's.
                Assert.Equal("nl-NL", CyviTec.Common.XForms.Classes.TranslatorManager.GetLanguageString());
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentUICulture = culture;
            }
        }

        #region Helpers

        /// <summary>
        /// Fails every request from SendAsync with a HttpRequestException, as a server out of reach
        /// would.
        /// </summary>
        private class Unreachable : HttpMessageHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
                throw new HttpRequestException("The server cannot be reached");
        }

        /// <summary>
        /// Replies with the default success status and a service result whose exception carries the
        /// message the app must show.
        /// </summary>
        private class Refusing : HttpMessageHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
                Task.FromResult(new HttpResponseMessage { Content = new StringContent("{\"ServiceResultType\":0,\"ServiceException\":{\"ServiceExceptionType\":1,\"ServiceExceptionMessage\":\"The feedback is refused\"}}") });
        }

        /// <summary>
        /// Types into the open search and clears it, both at once.
        /// </summary>
        private static void TypeAndClearSearchAtOnce() =>
            Platform.Invoke(() =>
            {
                // Single fails when the page holds no search bar or more than one.
                var search = Platform.CurrentPage.Descendants().OfType<Xamarin.Forms.SearchBar>().Single();
                // Both searches run in one UI-thread call, so nothing else runs between typing
                // "mi" and clearing it.
                foreach (string text in new[] { "mi", "" })
                {
                    search.Text = text;
                    search.OnSearchButtonPressed();
                }
            });

        /// <summary>
        /// The editor clears its placeholder 100 ms after it takes the focus; a user types after that.
        /// </summary>
        private static void TypeMessage(User user, string text)
        {
            user.Tap("editor ");
            // The editor shows as empty once the placeholder is gone, and only then is the text
            // typed.
            user.WaitFor("editor \"\"");
            user.Type("editor ", text);
            user.WaitFor(text);
        }

        /// <summary>
        /// The bracketed element number of each screen line holding the text, in screen order.
        /// </summary>
        private static int[] Numbers(User user, string text) =>
            user.Screen.Split('\n').Where(l => l.Contains(text)).Select(l => int.Parse(Regex.Match(l, @"\[(\d+)\]").Groups[1].Value)).ToArray();

        /// <summary>
        /// Looked up on the UI thread in the car-park list held by the container's data manager.
        /// Single fails when the id is missing.
        /// </summary>
        private static Parking CarPark(int id) =>
            Platform.Invoke(() => TalraNixApplication.Container.Resolve<DataManager<System.Collections.Generic.IList<Parking>>>().Data.Single(p => p.idField == id.ToString()));

        /// <summary>
        /// Fails the test when the platform does not report idle within the 300 passed to WaitIdle.
        /// </summary>
        private static void Idle() => Assert.True(Platform.WaitIdle(300));

        /// <summary>
        /// A missing registration or parameters yields an empty object, so reads such as
        /// ["Country"] give null and the waits keep polling instead of throwing.
        /// </summary>
        private static JsonNode Registration(string guid) => Api("/api/notifications/GetRegistration/" + guid)?["parameters"] ?? new JsonObject();

        private static JsonNode Api(string path)
        {
            using var http = new HttpClient();
            // The path is appended to the server URL as given, with its own leading slash, and
            // only the ServiceResultData part is returned.
            return JsonNode.Parse(http.GetStringAsync(DataServer.Url + path).Result)["ServiceResultData"];
        }

        private static void Wait(Func<bool> condition)
        {
            // Polls every 100 ms and fails by assertion after 20 s, naming the current page.
            for (var end = DateTime.Now.AddSeconds(20); !condition(); Thread.Sleep(100))
                Assert.True(DateTime.Now < end, "condition not reached; current page " + Platform.CurrentPage?.GetType().FullName);
        }

        #endregion
    }
}
