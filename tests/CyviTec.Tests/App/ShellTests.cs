/*
 * The app's start and shell, used as a user uses them: first start, returning start, the menu,
 * change of country, app link, push registration, no connection.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading;
using CyviTec.Common.XForms.Helpers;
using CyviTec.Common.XForms.Interfaces;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Tests.Data;
using TalraNix.UI.Services;
using Xunit;

namespace CyviTec.Tests.App
{
    public class ShellTests
    {
        /// <summary>
        /// Full type name of the map page, which WaitForPage compares with the current page's type.
        /// </summary>
        private const string Map = "CyviTec.Map.Views.MainPage";

        [Fact]
        public void FirstStartOnboardsChoosesCountryAndShowsTheMapWithItsMenu()
        {
            // A User created with no arguments is a first start, which shows onboarding until
            // SKIP.
            var user = new User();
            user.WaitFor("THE CAR PARK LOCATOR");
            user.Tap("SKIP");
            user.Tap("button Belgium");
            user.Tap("button Confirm");
            // After Belgium is chosen, the map shows pin 201 of France as well as the Belgian
            // pins.
            var map = user.WaitFor("pin 101: Grand-Place");
            Assert.Contains("pin 201: Opéra", map);

            user.Do("menu");
            // Signed out in Belgium, the menu offers the price simulator but no log out.
            var menu = user.WaitFor("Settings");
            Assert.Contains("Price simulator", menu);
            Assert.DoesNotContain("Log out", menu);
        }

        [Fact]
        public void ReturningUserStartsOnTheMapSignedInAgainSilentlyAndLogsOut()
        {
            var user = User.OnMainScreen();
            user.Do("menu");
            user.Tap("button My P-card");
            user.Tap("button SIGN IN");
            user.Type("Contract number", "BE100001");
            user.Type("Password", "Secret-1");
            user.Tap("tap SIGN IN");
            WaitForPage("CyviTec.Account.Views.MyPCardPage");
            // The token from this sign-in, compared after the restart.
            var firstToken = User.Shell.GetUserToken();

            // Restarts the app on the stored state, which must reach the map without onboarding.
            var returning = new User(returning: true);
            object paymentInfo = null;
            ((IUserInfosViewModel)User.Shell).DataRefreshedEvent += (s, e) => paymentInfo = User.Shell.GetApplicationProperty("PaymentInfoKey");
            returning.WaitFor("pin 101: Grand-Place");
            Assert.DoesNotContain("SKIP", returning.Screen);
            // DataRefreshed marks the end of the start's refresh, and LoggedIn is read only after
            // it.
            WaitUntil(() => ((IUserInfosViewModel)User.Shell).DataRefreshed);
            Assert.True(((IUserInfosViewModel)User.Shell).LoggedIn);
            // The user's data is there when the refresh is announced.
            Assert.NotNull(paymentInfo);
            // A different token shows that the restart signed in again by itself.
            Assert.NotEqual(firstToken, User.Shell.GetUserToken());

            returning.Do("menu");
            returning.Tap("button Log out");
            // Log out asks for confirmation and then reports it, and each dialog is answered.
            returning.Answer("Yes");
            returning.WaitFor("You are logged out");
            returning.Answer("ok");
            // Logging out clears the token.
            Assert.Null(User.Shell.GetUserToken());
            returning.Do("menu");
            Assert.DoesNotContain("Log out", returning.WaitFor("Settings"));

            // The next start, signed out, ends its refresh too.
            new User(returning: true).WaitFor("pin 101: Grand-Place");
            WaitUntil(() => ((IUserInfosViewModel)User.Shell).DataRefreshed);
            // LoggedIn stays false after this refresh.
            Assert.False(((IUserInfosViewModel)User.Shell).LoggedIn);
        }

        [Fact]
        public void EachMenuEntryOfTheMainAppOpensItsPage()
        {
            var user = User.OnMainScreen();
            user.Do("menu");
            var menu = user.WaitFor("Settings");
            // Entries of the partner build are absent from the main app's menu.
            Assert.DoesNotContain("YouTube", menu);
            Assert.DoesNotContain("Book a space", menu);
            // 'menu' is sent once more before the Opens calls, each of which sends 'menu' itself.
            user.Do("menu");

            Opens(user, "News", "CyviTec.News.Views.MainPage");
            Opens(user, "Price simulator", "CyviTec.PriceSimulator.Views.MainPage");
            Opens(user, "Save my location", "CyviTec.SaveLocation.Views.MainPage");
            Opens(user, "My favourite car parks", "CyviTec.Account.Views.MyFavoriteParkings");
            Opens(user, "Feedback", "CyviTec.Feedback.Views.MainPage");
            Opens(user, "What's new", "CyviTec.WhatsNew.Views.MainPage");
            Opens(user, "Settings", "CyviTec.Settings.Views.MainPage");
            // The disclaimer page shows the Belgian operator's web address.
            Opens(user, "DISCLAIMER", "CyviTec.Views.DisclaimerPage", "web http://www.operator-be.example/en/Disclaimer/");

            user.Do("menu");
            user.Tap("button My P-card");
            // Signed out, My P-card shows a sign-up offer, which is closed with X.
            user.WaitFor("SIGN UP");
            user.Tap("button X");

            user.Do("menu");
            user.Tap("button Facebook");
            user.Tap("button Twitter");
            // Both links are tapped before any wait; Twitter's is awaited, and Facebook's must be
            // among the opened URIs by then.
            WaitUntil(() => XamarinFormsPlatform.Platform.OpenedUris.Any(u => u.ToString() == "https://twitter.com/parkingoperator"));
            Assert.Contains(new Uri("https://www.facebook.com/ParkingOperator"), XamarinFormsPlatform.Platform.OpenedUris);

            // The menu (still open) follows a country changed in Settings.
            user.Tap("button Settings");
            user.Tap("belgium.png");
            user.Tap("button Italy");
            user.Tap("button Confirm");
            // Confirming Italy returns to the map page.
            WaitForPage(Map);
            user.Do("menu");
            menu = user.WaitFor("Settings");
            // Italy's menu has neither a price simulator nor a P-card entry.
            Assert.DoesNotContain("Price simulator", menu);
            Assert.DoesNotContain("My P-card", menu);
        }

        [Fact]
        public void EachMenuEntryOfThePartnerBuildOpensItsPage()
        {
            var user = User.OnMainScreen("Germany", applicationIdentifier: 1);
            user.Do("menu");
            var menu = user.WaitFor("Settings");
            Assert.DoesNotContain("Price simulator", menu);
            Assert.DoesNotContain("My favourite car parks", menu);
            user.Do("menu");

            // Each partner entry opens a page showing an external web address, checked together
            // with the page's type.
            Opens(user, "My P-card", "CyviTec.Account.Views.MyPCardMiritorView", "web https://www.my-parking-de.example/p-card");
            Opens(user, "Permanent parking", "CyviTec.Views.PermanentParkingPage", "web https://www.permanent-parking-de.example/dauerparken");
            Opens(user, "Book a space", "CyviTec.Views.BookingPage", "web https://www.booking-de.example/parkplatzreservierung");
            Opens(user, "IMPRINT", "CyviTec.Views.DisclaimerPage", "web https://www.operator-de.example/en/impressum/");
            Opens(user, "DATA PROTECTION", "CyviTec.Views.DisclaimerPage", "web https://www.operator-de.example/en/datenschutz/");

            user.Do("menu");
            user.Tap("button YouTube");
            // Only the host of the YouTube link is checked.
            WaitUntil(() => XamarinFormsPlatform.Platform.OpenedUris.Any(u => u.Host == "www.youtube.com"));
        }

        [Fact]
        public void AppLinkWithCountryAndPCardNumberSkipsTheCountryChoiceAndShowsTheCard()
        {
            try
            {
                // The link names France and a P-card number, and after SKIP the map appears
                // without the country choice.
                var user = new User(appLink: "cyvitec://open?country=FR&pcardNumber=7000200010001001");
                user.Tap("SKIP");
                user.WaitFor("pin ");
                // The Country application property takes the ISO code from the link.
                Assert.Equal("FR", ((Country)User.Shell.GetApplicationProperty("Country")).ISO);
                user.WaitFor("7000200010001001");

                user.Do("menu");
                // France's menu has no price simulator.
                Assert.DoesNotContain("Price simulator", user.WaitFor("Settings"));
            }
            finally
            {
                // The link lives as long as the app's process, which here is the test run's.
                ContextHelper.DeepLinkData = null;
            }
        }

        [Fact]
        public void PushRegistrationReachesTheServerWithTheChosenCountry()
        {
            User.OnMainScreen("Netherlands");
            string guid = null;
            // The assignment inside the condition keeps the last value read once polling ends.
            WaitUntil(() => (guid = User.Shell.LoadPersistentPropertyAsync<string>("GuidKey").Result) != null);

            JsonNode parameters = null;
            // Polls the server until the registration has parameters with a Country, and the '?.'
            // steps keep polling while the registration or its parameters are missing.
            WaitUntil(() => (parameters = Registration(guid)?["parameters"])?["Country"] != null);
            Assert.Equal("NL", (string)parameters["Country"]);
            Assert.Equal("EN", (string)parameters["Language"]);
            Assert.Equal("Android", (string)parameters["OS"]);
        }

        [Fact]
        public void NoConnectionWarnsTheUserInsteadOfCallingTheServer()
        {
            var user = User.OnMainScreen();
            // With the shell's connectivity service replaced by Offline, the search sees no
            // connection.
            User.Shell.ConnectivityService = new Offline();
            // Typing in the search field brings a no-connection alert, answered with ok.
            user.Type("Search a car park", "Gare");
            user.WaitFor("No internet connection");
            user.Answer("ok");
        }

        #region Helpers

        /// <summary>
        /// A connectivity service that always reports no connection.
        /// </summary>
        private class Offline : IConnectivityService
        {
            public bool IsConnected() => false;
        }

        /// <summary>
        /// Opens the menu entry, waits for its page (and a text on it), and goes back to the map.
        /// </summary>
        private static void Opens(User user, string entry, string page, string text = null)
        {
            user.Do("menu");
            user.Tap("button " + entry);
            WaitForPage(page);
            if (text != null)
                user.WaitFor(text);
            user.Do("back");
            // Waiting for the map before returning keeps one entry's back step from overlapping
            // the next entry's menu.
            WaitForPage(Map);
        }

        private static void WaitForPage(string page) =>
            WaitUntil(() => XamarinFormsPlatform.Platform.CurrentPage?.GetType().FullName == page, page);

        /// <summary>
        /// Polls like MapTests' WaitUntil, but the timeout message adds the current page's type to
        /// show where the app stopped.
        /// </summary>
        private static void WaitUntil(Func<bool> condition, string what = null)
        {
            for (var end = DateTime.Now.AddSeconds(20); !condition(); Thread.Sleep(100))
            {
                if (DateTime.Now > end)
                    throw new TimeoutException((what ?? "condition") + " not reached; current page " + XamarinFormsPlatform.Platform.CurrentPage?.GetType().FullName);
            }
        }

        /// <summary>
        /// Reads the push registration the server keeps for the id and returns its
        /// ServiceResultData node, which is null when that key is absent.
        /// </summary>
        private static JsonNode Registration(string guid)
        {
            using var http = new HttpClient();
            return JsonNode.Parse(http.GetStringAsync(DataServer.Url + "/api/notifications/GetRegistration/" + guid).Result)["ServiceResultData"];
        }

        #endregion
    }
}
