/*
 * The map home page (CyviTec.Map) used as a user uses it: the car parks' pins around the user, a car park's
 * resume, the search of car parks and places with the route, the filters, favourites, directions,
 * the saved car's green pin, the news pop-up, the P-card QR of an app link and the Details page.
 * What a test changes on the server (favourites of BE100001) it restores.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading;
using CyviTec.Common.XForms.Helpers;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Host;
using CyviTec.Tests.Data;
using Xamarin.Forms.Maps;
using XamarinFormsPlatform;
using Xunit;

namespace CyviTec.Tests.App
{
    public class MapTests
    {
        [Fact]
        public void MapShowsTheServersCarParksByStateAroundTheUserAndCentresOnTheUserAgain()
        {
            // The starting position is kept so the finally block can put it back after the gps
            // move below, even when an assertion fails, and the next test's wait on
            // Centre(PhoneHead.Position) finds the usual place.
            var home = PhoneHead.Position;
            try
            {
                var user = User.OnMainScreen();
                // The string WaitFor returns holds the pin lines that the assertions below check.
                var map = user.WaitFor(Centre(home));
                // The icon file name differs from car park to car park, with a '_pcard' suffix on
                // some and 'Red' in the name of others.
                Assert.Contains("pin 101: Grand-Place |  | File: parkingpin_pcard.png", map);
                Assert.Contains("pin 202: Lille Grand Place |  | File: parkingpin.png", map);
                Assert.Contains("pin 302: Köln Dom |  | File: parkingRed.png", map);
                Assert.Contains("pin 301: Berlin Hauptbahnhof |  | File: parkingRed_pcard.png", map);
                // Pins counts every line holding '] pin ', so the four pins named above are among
                // nine in all.
                Assert.Equal(9, Pins(map).Length);

                // The user walks to Gare du Midi: the map stays until asked to centre on the user.
                user.Do("gps 50.8358 4.3357");
                // Right after the move the screen still names the old centre, so a GPS change
                // alone does not recentre the map.
                Assert.Contains(Centre(home), user.Screen);
                user.Tap("image centermap.png");
                // The new centre is written in Centre's format, with at most four decimals.
                user.WaitFor("map centred on 50.8358,4.3357");
            }
            finally
            {
                PhoneHead.Position = home;
            }
        }

        [Fact]
        public void TappingAPinShowsItsResumeWhichTheCloseButtonOrALongPressCloses()
        {
            var user = OnMap();
            user.Do("pin 101");
            // The resume is recognised by the car park's address.
            var resume = user.WaitFor("Rue du Marché aux Herbes 1, 1000 Brussels");
            // Lines wrapped in '\n' must stand alone, so 'Grand-Place' is matched as the resume's
            // own line and not inside the pin line, which also holds it; the tapped pin switches
            // to its 'Selected' icon.
            foreach (var line in new[] { "pin 101: Grand-Place |  | File: parkingpinSelected_pcard.png (selected)", "\nGrand-Place\n",
                "\n0.2 km\n", "\n420 spots\n", "(12 charging spots)", "Open now", "image favorite.png", "button Price simulator" })
                Assert.Contains(line, resume);
            user.Tap("image close.png");
            // Closing the resume removes its address and the pin's selected mark.
            Gone(user, "1000 Brussels");
            Assert.DoesNotContain("(selected)", user.Screen);

            // A French car park has no price simulator; a long press on the map closes its resume.
            user.Do("pin 201");
            // The Paris address marks car park 201's resume, which shows no price simulator.
            Assert.DoesNotContain("Price simulator", user.WaitFor("Rue de la Chaussée-d'Antin 2, 75009 Paris"));
            user.Do("longpress 50.85 4.35");
            Gone(user, "75009 Paris");
        }

        [Fact]
        public void SearchFindsCarParksAndPlacesAndAPlaceGetsTheRouteFromTheClosestCarPark()
        {
            var user = OnMap();
            user.Do("pin 201");     // a French car park: no price simulator
            user.Tap("image close.png");
            user.Tap("tap BoxView");
            // Text that matches no car park and no place brings the 'No result' message.
            user.Type("(Search a car park)", "zzqq");
            user.WaitFor("No result");
            user.Type("(Search a car park)", "Midi");
            // The result item shows the car park's pin icon and name; choosing it opens Gare du
            // Midi's resume, whose Brussels address goes with the price simulator.
            user.Tap("item image parkingpin_pcard.png | Gare du Midi");
            Assert.Contains("button Price simulator", user.WaitFor("Avenue Fonsny 47, 1060 Brussels"));
            user.Tap("image close.png");

            user.Do("pin 201");     // its resume open while a place is chosen
            user.Tap("tap BoxView");
            user.Type("(Search a car park)", "Monnaie");
            user.Tap("Théâtre de la Monnaie");
            // '3 mins' is the route's duration, shown under the name of the car park the route
            // starts from.
            var route = user.WaitFor("3 mins");
            // The route runs from Grand-Place at 50.8476,4.354, the same position its Waze link
            // uses, to the chosen place.
            Assert.Contains("route 50.8476,4.354 -> 50.8497,4.3537", route);
            Assert.Contains("pin ID_POI: Théâtre de la Monnaie", route);
            // Grand-Place, not the earlier car park 201, takes over the resume once the place is
            // chosen.
            Assert.Contains("Grand-Place\n3 mins", route);
            Assert.Contains("button Price simulator", route);   // Grand-Place is Belgian
            Assert.DoesNotContain(Pins(route), p => p.Contains("Selected"));   // pin 201 has its own icon back
            user.Tap("button Hide the route");
            // Hiding the route removes the route line and the place's ID_POI pin together.
            Gone(user, "route 50.");
            Assert.DoesNotContain("ID_POI", user.Screen);
        }

        [Fact]
        public void ASecondPlaceReplacesTheFirstOnesPinAndRouteAndLeavesTheCarParkUnchanged()
        {
            var user = OnMap();
            foreach (var place in new[] { "Théâtre de la Monnaie", "Manneken Pis" })
            {
                user.Tap("tap BoxView");
                // Each place is searched by the last word of its name, here 'Monnaie' and then
                // 'Pis'.
                user.Type("(Search a car park)", place.Split(' ').Last());
                user.Tap("item image pinpoi.png | " + place);
                user.WaitFor("pin ID_POI: " + place);
            }
            // Only the second route, to Manneken Pis at 50.845,4.35, is drawn, and it still starts
            // at Grand-Place.
            var map = user.WaitFor("route 50.8476,4.354 -> 50.845,4.35");
            // Exactly one place pin and one route line are left after the second choice.
            Assert.Single(Pins(map), p => p.Contains("ID_POI"));
            Assert.Single(map.Split('\n'), l => l.StartsWith("route "));

            user.Do("pin 101");
            // Car park 101's resume still shows its own address and capacity after the two routes.
            var resume = user.WaitFor("Open now");
            Assert.Contains("\nRue du Marché aux Herbes 1, 1000 Brussels\n", resume);
            Assert.Contains("\n420 spots\n", resume);
        }

        [Fact]
        public void PCardFilterWithItsPopupAndTheFacilitiesFilterPageShowOnlyMatchingPins()
        {
            var user = OnMap();
            user.Tap("image filter_pcard.png");
            // The P-card filter lights its button with the '_on' icon and leaves six pins, 101 and
            // 301 among them but not 202.
            var map = user.WaitFor("image filter_pcard_on.png");
            // Ids sorts the numbers as text, which gives this order.
            Assert.Equal(new[] { "101", "102", "103", "201", "301", "402" }, Ids(map));
            // The filter opens a pop-up, which is closed with OK.
            user.Tap("button OK");
            Gone(user, "button OK");
            user.Tap("image filter_pcard_on.png");
            // Tapping the lit button turns the filter off and brings pin 202 back.
            user.WaitFor("pin 202");

            user.Tap("image filter.png");
            // Each switch is addressed by a number, one past what NumberOf returns for its label.
            user.Do($"toggle {user.NumberOf("item Lift") + 1}");
            user.Do($"toggle {user.NumberOf("item EV charging") + 1}");
            user.Tap("button Confirm");
            user.WaitFor("image filter.png");
            // Confirming the facilities page returns to the map with these pins left.
            Assert.Equal(new[] { "101", "103", "201", "301", "401", "402" }, Ids(user.Screen));
        }

        [Fact]
        public void PartnerBuildFiltersOnTheDbAppAndPCardAndItsFilterPage()
        {
            // With applicationIdentifier 1 the partner build starts, and its icons add '_db'
            // before any '_pcard'.
            var user = OnMap("Germany", applicationIdentifier: 1);
            var map = user.Screen;
            Assert.Contains("pin 302: Köln Dom |  | File: parkingRed_db.png", map);
            Assert.Contains("pin 301: Berlin Hauptbahnhof |  | File: parkingRed_db_pcard.png", map);
            user.Tap("image filter_db.png");
            // The DB filter's pop-up, which has 'More information', leaves only the two German car
            // parks.
            Assert.Equal(new[] { "301", "302" }, Ids(user.WaitFor("button More information")));
            user.Tap("button OK");
            user.Tap("image filter_pcard.png");
            user.WaitFor("image filter_pcard_on.png");
            // With both filters on, only 301 stays; its icon has both '_db' and '_pcard'.
            Assert.Equal(new[] { "301" }, Ids(user.Screen));
            user.Tap("button OK");
            // Turning both filters off brings pin 202 back.
            user.Tap("image filter_db_on.png");
            user.Tap("image filter_pcard_on.png");
            user.WaitFor("pin 202");

            user.Tap("image filter.png");
            // On this page the switch is turned on by tapping the item itself, and 'switch on'
            // confirms it.
            user.Tap("item Bicycle parking");
            user.WaitFor("switch on");
            user.Tap("button Confirm");
            user.WaitFor("image filter.png");
            // Of the pins on the map, only 103 and 401 remain with bicycle parking.
            Assert.Equal(new[] { "103", "401" }, Ids(user.Screen));
        }

        [Fact]
        public void FavouriteHeartOffersTheSignInThenAddsAndRemovesTheCarParkOnTheServerAndLocally()
        {
            try
            {
                var user = OnMap();
                user.Do("pin 102");
                // Before signing in, the heart leads to the sign-in offer and leaves favourites
                // unchanged.
                user.Tap("image favorite.png");
                user.Tap("button SIGN IN");
                user.Type("Contract number", "BE100001");
                user.Type("Password", "Secret-1");
                user.Tap("tap SIGN IN");
                // Polls until the login page, whose type name the screen shows in brackets, has
                // gone.
                WaitUntil(() => !user.Screen.Contains("(LoginPage)"), "signed in");
                // After sign-in the app may rest on another page, and up to three 'back' steps
                // return to the map where pin 102 shows.
                for (int i = 0; i < 3 && !user.Screen.Contains("pin 102"); i++)
                    user.Do("back");
                user.Tap("button X");   // the P-card pop-up, still over the map
                Gone(user, "button X");

                user.Do("pin 102");
                user.Tap("image favorite.png");
                user.WaitFor("image favoriteadded.png");
                // The server appends 102 after the account's 101 and 103, and Assert.Equal
                // compares the order as well.
                Assert.Equal(new[] { 101, 103, 102 }, Favourites());
                // Both the application property and the persisted one gain 'Gare du Midi', pin
                // 102's name.
                Assert.Contains("Gare du Midi", LocalFavourites());
                Assert.Contains("Gare du Midi", User.Shell.LoadPersistentPropertyAsync<ObservableCollection<Parking>>("FavoriteParkingsList").Result.Select(p => p.nameField));

                user.Tap("image favoriteadded.png");
                user.WaitFor("image favorite.png");
                // Tapping the filled heart removes 102 on the server and from the local list.
                Assert.Equal(new[] { 101, 103 }, Favourites());
                Assert.DoesNotContain("Gare du Midi", LocalFavourites());
            }
            finally
            {
                // Runs even after a failed assertion, so BE100001 is left with 101 and 103; Send
                // does not check the response status.
                Send(HttpMethod.Delete, "api/accounts/RemoveFavoriteParking/BE100001/102");
            }
        }

        [Fact]
        public void DirectionsOpenTheChosenNavigationAppAtTheCarPark()
        {
            var user = OnMap();
            user.Do("pin 101");
            user.Tap("button Directions");
            user.Tap("button Waze");
            // The Waze link carries Grand-Place's 50.8476,4.354 with navigation on, and WaitUntil
            // polls the platform's list of opened URIs.
            WaitUntil(() => Platform.OpenedUris.Contains(new Uri("https://waze.com/ul?ll=50.8476,4.354&navigate=yes")), "Waze opened");
            Gone(user, "button Waze");

            // The count taken before Cancel shows that cancelling opens no app.
            int opened = Platform.OpenedUris.Count;
            user.Tap("button Directions");
            user.Tap("button Cancel");
            Gone(user, "button Waze");
            Assert.Equal(opened, Platform.OpenedUris.Count);
        }

        [Fact]
        public void SavingTheCarAtAnotherCarParkAfterARestartMovesTheGreenPin()
        {
            var user = OnMap();
            user.Do("menu");
            user.Tap("button Save my location");
            user.Tap("CHOOSE A CAR PARK");
            user.Tap("| Gare du Midi");
            // 'pick' sets the picker that NumberOf finds to the value 11 before saving.
            user.Do($"pick {user.NumberOf("picker")} 11");
            user.Tap("SAVE MY LOCATION");
            user.Tap("button X");   // the P-card pop-up of a user without a P-card
            user.Tap("button MAP");
            // The saved car park's pin turns green and keeps its '_pcard' part.
            user.WaitFor("pin 102: Gare du Midi |  | File: parkingGreen_pcard.png");

            // A returning User restarts the app on the stored state, and the green pin must
            // survive the restart.
            var returning = new User(returning: true);
            returning.WaitFor("pin 102: Gare du Midi |  | File: parkingGreen_pcard.png");
            returning.Do("menu");
            returning.Tap("button Save my location");
            // EDIT reopens the saved location so its car park can change from Gare du Midi to
            // Grand-Place.
            returning.Tap("button EDIT");
            returning.Tap("tap Gare du Midi");
            returning.Tap("| Grand-Place");
            returning.Tap("SAVE MY LOCATION");
            returning.Tap("button X");
            returning.Tap("button MAP");
            var map = returning.WaitFor("pin 101: Grand-Place |  | File: parkingGreen_pcard.png");
            // A single green pin means Gare du Midi went back to its usual icon.
            Assert.Single(Pins(map), p => p.Contains("parkingGreen"));
        }

        [Fact]
        public void NewsOfTheCountryShowInAPopupOverTheMapUntilClosed()
        {
            var user = User.OnMainScreen();
            // The pop-up is found by the URL of one of its images.
            var news = user.WaitFor("item* image https://news.example/img/3.jpg");
            Assert.DoesNotContain("img/1.jpg", news);   // French news
            user.Do("menu");   // the strip follows a change of country
            user.Tap("button Settings");
            user.Tap("belgium.png");
            user.Tap("button Netherlands");
            user.Tap("button Confirm");
            // After the change to the Netherlands the strip shows img/9 and no longer shows img/3.
            Assert.DoesNotContain("img/3.jpg", user.WaitFor("image https://news.example/img/9.jpg"));
            user.Tap("image close.png");
            // Closing the pop-up removes every news.example image.
            Gone(user, "news.example");
        }

        [Fact]
        public void AppLinkCardShowsItsNumberUntilClosedAndAgainFromTheQrButtonAndABadNumberIsRefused()
        {
            try
            {
                // The app link names Belgium and a 16-digit P-card number, and the card shows once
                // onboarding is skipped.
                var user = new User(appLink: "cyvitec://open?country=BE&pcardNumber=7000500010001001");
                user.Tap("SKIP");
                user.WaitFor("7000500010001001");
                user.Tap("button OK");
                // OK closes the card, and the QR button then reopens it with the same number.
                Gone(user, "7000500010001001");
                user.Tap("image qrcode.png");
                user.WaitFor("7000500010001001");
                // The number from the link is also persisted under NumPCardKey.
                Assert.Equal("7000500010001001", User.Shell.LoadPersistentPropertyAsync<string>("NumPCardKey").Result);

                // The link data is static, so without this reset the first link would still apply
                // to the next User.
                ContextHelper.DeepLinkData = null;
                var other = new User(appLink: "cyvitec://open?country=BE&pcardNumber=7000");
                other.Tap("SKIP");
                // A four-digit number is refused with an alert, and no QR button appears after it.
                other.WaitFor("Invalid P-card number");
                other.Answer("ok");
                Assert.DoesNotContain("qrcode.png", other.Screen);
            }
            finally
            {
                // Cleared again so that later tests start without a link.
                ContextHelper.DeepLinkData = null;
            }
        }

        [Fact]
        public void DetailsPageOfAFavouriteShowsTheCarParkAndOpensTheChosenNavigationApp()
        {
            var user = OnMap();
            user.Do("menu");
            user.Tap("button My P-card");
            user.Tap("button SIGN IN");
            user.Type("Contract number", "BE100001");
            user.Type("Password", "Secret-1");
            user.Tap("tap SIGN IN");
            user.WaitFor("(MyPCardPage)");
            user.Tap("image back.png");
            user.Do("menu");
            user.Tap("button My favourite car parks");
            user.WaitFor("(MyFavoriteParkings)");
            // The row belongs to car park 101, one of BE100001's favourites.
            user.Tap("| Grand-Place |");
            var details = user.WaitFor("(DetailsView)");
            // The details page shows the name on its own line, the address in two parts, the
            // capacity and the hourly price.
            foreach (var line in new[] { "\nGrand-Place\n", "Rue du Marché aux Herbes 1", "1000 Brussels", "420 spots", "3.20 EUR / hour" })
                Assert.Contains(line, details);

            user.Tap("button Directions");
            user.Tap("button Cancel");
            // Cancel closes the choice, and Google Maps then opens a directions link to
            // 50.8476,4.354.
            Gone(user, "button Google Maps");
            user.Tap("button Directions");
            user.Tap("button Google Maps");
            WaitUntil(() => Platform.OpenedUris.Contains(new Uri("https://www.google.com/maps/dir/?api=1&destination=50.8476,4.354")), "Google Maps opened");
            Gone(user, "button Google Maps");
        }

        #region Helpers

        /// <summary>
        /// A first start in the country, on the map with the news pop-up closed.
        /// </summary>
        private static User OnMap(string country = "Belgium", int applicationIdentifier = 0)
        {
            // Most tests start here: Belgium and the main build unless other values are given.
            var user = User.OnMainScreen(country, applicationIdentifier);
            user.WaitFor(Centre(PhoneHead.Position));   // the GPS fix
            // At this point the close.png on screen belongs to the news pop-up, whose news.example
            // images must then disappear.
            user.Tap("image close.png");
            Gone(user, "news.example");
            return user;
        }

        /// <summary>
        /// Invariant culture keeps a '.' decimal point, and '0.####' drops trailing zeros, so
        /// 50.84760 and 4.35400 give 'map centred on 50.8476,4.354'.
        /// </summary>
        private static string Centre(Position position) => FormattableString.Invariant($"map centred on {position.Latitude:0.####},{position.Longitude:0.####}");

        /// <summary>
        /// Pin lines are recognised by '] pin ' anywhere in the line.
        /// </summary>
        private static string[] Pins(string screen) => screen.Split('\n').Where(l => l.Contains("] pin ")).ToArray();

        /// <summary>
        /// The id is the third space-separated word with its colon removed, so a line whose text
        /// before '] pin ' is one word, followed by 'pin 101: Grand-Place', gives '101'; sorting is
        /// by text, which matches numeric order only for ids of equal length.
        /// </summary>
        private static string[] Ids(string screen) => Pins(screen).Select(l => l.Split(' ')[2].TrimEnd(':')).OrderBy(id => id).ToArray();

        /// <summary>
        /// The screen changes some time after a tap, so this polls instead of checking once.
        /// </summary>
        private static void Gone(User user, string text) => WaitUntil(() => !user.Screen.Contains(text), $"\"{text}\" gone");

        /// <summary>
        /// Checks the condition every 100 ms for up to 20 seconds and throws a TimeoutException
        /// naming what was awaited; the condition is tested before the deadline, so one that is
        /// already true returns at once.
        /// </summary>
        private static void WaitUntil(Func<bool> condition, string what)
        {
            for (var end = DateTime.Now.AddSeconds(20); !condition(); Thread.Sleep(100))
            {
                if (DateTime.Now > end)
                    throw new TimeoutException(what);
            }
        }

        /// <summary>
        /// Reads the account's favourite ids from the server in the server's order, which the
        /// asserts compare.
        /// </summary>
        private static int[] Favourites() =>
            Send(HttpMethod.Get, "api/accounts/GetAccount/BE100001")["ServiceResultData"]["FavoriteParkings"].AsArray().Select(f => (int)f).ToArray();

        /// <summary>
        /// Expects an ObservableCollection&lt;Parking&gt; under that key; any other value makes
        /// 'as' give null, and Select then throws.
        /// </summary>
        private static string[] LocalFavourites() =>
            (User.Shell.GetApplicationProperty("FavoriteParkingsList") as ObservableCollection<Parking>).Select(p => p.nameField).ToArray();

        /// <summary>
        /// Builds the URL with exactly one '/' between server and path, sends synchronously without
        /// checking the status, and returns null for an empty body; a body that is not JSON makes
        /// JsonNode.Parse throw.
        /// </summary>
        private static JsonNode Send(HttpMethod method, string path)
        {
            using var http = new HttpClient();
            var response = http.Send(new HttpRequestMessage(method, DataServer.Url.TrimEnd('/') + "/" + path));
            var text = response.Content.ReadAsStringAsync().Result;
            return text.Length > 0 ? JsonNode.Parse(text) : null;
        }

        #endregion
    }
}
