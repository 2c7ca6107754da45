/*
 * The P-card account (CyviTec.Account) used as a user uses it: sign-in (private and business), password reset,
 * subscription page, My P-card activity, My account, password and customer data changes,
 * favourite car parks, the partner build's web page and the silent re-login after a 401.
 * Contracts BE100002-4 of the seed are these tests' own; what a test changes on BE100001 it restores.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using CyviTec.Common.XForms.Interfaces;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Tests.Data;
using Plugin.Settings;
using Xunit;

namespace CyviTec.Tests.App
{
    /// <summary>
    /// Each test drives one simulated phone by screen text: Tap, Type and Answer address elements
    /// by what they show, Do sends raw commands such as "menu" or "date 3 …", and WaitFor returns
    /// the screen once the text appears. App state is checked through the static User.Shell, and
    /// server state through direct HTTP calls to DataServer.Url. Tests share that static shell and
    /// the server's data, so each test restores any server record it changes.
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// Prefix of the page type names that Page() reports; WaitForPage adds it unless the caller
        /// passes a full name, and the Page() comparisons here join it by hand.
        /// </summary>
        private const string Views = "CyviTec.Account.Views.";

        /// <summary>
        /// A wrong password must first raise the error alert, which is answered with ok. The fields
        /// keep their text, so only the password is typed again before the successful sign-in.
        /// </summary>
        [Fact]
        public void PrivateUserSignsInAndSeesTransactionsByStatusLoyaltiesAndTotals()
        {
            var user = OnLoginPage();
            user.Type("Contract number", "BE100001");
            user.Type("Password", "wrong");
            user.Tap("tap SIGN IN");
            user.WaitFor("Wrong login or password");
            user.Answer("ok");
            user.Type("Password", "Secret-1");
            user.Tap("tap SIGN IN");
            WaitForPage("MyPCardPage");
            // Sign-in stores its results as application properties on the shell: the contract,
            // customer info, the card list, the payment info and the favourites list, which are
            // read back here.
            Assert.NotNull(User.Shell.GetApplicationProperty("Contract"));
            Assert.Equal("Peeters", ((CustomerInfo)User.Shell.GetApplicationProperty("CustomerInfo")).individualCustomerInfo.lastName);
            Assert.Equal("7000100010001001", ((List<Card>)User.Shell.GetApplicationProperty("Cards")).Single().number);
            Assert.Equal("DirectDebit", ((PaymentInfo)User.Shell.GetApplicationProperty("PaymentInfoKey")).paymentMethod);
            Assert.Equal(new[] { "Grand-Place", "Groenplaats" }, Favourites());
            Assert.DoesNotContain("Secret-1", CrossSettings.Current.GetValueOrDefault("Password", ""));   // kept encrypted for the silent sign-in

            // December to the 5th, its payment of 08:00 included: the highlighted tab, Waiting, lists the
            // waiting services; nothing paid.
            Dates(user, "2026-12-01", "2026-12-05");
            // WaitForTotal returns the screen it matched, so the following row checks read the
            // same snapshot. Rows show their fields separated by " | ", with the amount last.
            var december = WaitForTotal(user, "0.00", "Gare du Midi");
            Assert.Contains("Grand-Place | Parking | 05/12/2026 | 03/12/2026 14:00 | 03/12/2026 15:20 | 7000100010001001 | 5.90", december);
            Assert.DoesNotContain("Opéra", december);

            // Over the whole quarter the total reads 12.80, the amount of the single row the Paid
            // tab then lists, while waiting and rejected rows add nothing.
            Dates(user, "2026-10-01", "2026-12-31");
            WaitForTotal(user, "12.80", "Gare du Midi");
            // Each status button switches the list to that status. The waits match row prefixes
            // only, enough to tell which list is shown.
            user.Tap("button Paid");
            user.WaitFor("Grand-Place | Parking | 05/11/2026 | 28/10/2026 09:10 | 28/10/2026 12:40 | 7000100010001001 | 12.80");
            user.Tap("button Rejected");
            user.WaitFor("Groenplaats | Parking | 20/11/2026");
            user.Tap("button In progress");
            user.WaitFor("Opéra | Parking | 15/12/2026");
            user.Tap("button Loyalty credits");
            user.WaitFor("P-card | BE | 01/06/2026 | 20.00 | 7.50 | EUR");
        }

        [Fact]
        public void BusinessUserSignsInAndSeesTheInvoicesOfTheCardWithTheirTotalAndIsSignedInAgainAtTheNextStart()
        {
            var user = OnLoginPage();
            // The BUSINESS tab replaces the contract and password fields with card-number and
            // client-number fields. A wrong client number is refused with a different message from
            // the private sign-in.
            user.Tap("tap BUSINESS");
            user.Type("P-card number", "7000500010001001");
            user.Type("Client number", "CB500999");
            user.Tap("tap SIGN IN");
            user.WaitFor("The information entered is wrong");
            user.Answer("ok");
            user.Type("Client number", "CB500100");
            user.Tap("tap SIGN IN");
            WaitForPage("MyPCardPage");
            // The property holds a boxed bool, so it is compared as an object with false.
            Assert.Equal(false, User.Shell.GetApplicationProperty("IsPrivate"));
            Assert.Equal(new[] { "Gare du Midi" }, Favourites());

            // The first load looks back month by month; its total is that of the invoices shown.
            var first = user.WaitFor("INV-");
            // Column 4 is the fifth field, the invoice amount. The sum of every item row must
            // match the shown total to 2 decimal places, whatever months the first load reached
            // back over.
            Assert.Equal(Items(first).Sum(i => Amount(i, 4)), double.Parse(Total(first), CultureInfo.InvariantCulture), 2);

            Dates(user, "2026-10-01", "2026-12-31");
            var autumn = WaitForTotal(user, "24.40", "INV-9001");
            // The invoice number is the last field of each row. The newer invoice is listed first.
            Assert.Equal(new[] { "INV-9002", "INV-9001" }, Items(autumn).Select(i => i.Split(" | ").Last()));
            Dates(user, "2026-11-18", "2026-11-18");   // one day, its invoice of 09:00 included
            // Narrowed to one day, the total drops from 24.40 to 6.40, so the other invoice
            // accounts for 18.00.
            Assert.DoesNotContain("INV-9001", WaitForTotal(user, "6.40", "INV-9002"));

            // A second User with returning set starts the app again over the stored settings. The
            // test waits for DataRefreshed so that LoggedIn is read only after the start's
            // background refresh.
            var returning = new User(returning: true);
            returning.WaitFor("pin ");
            WaitUntil(() => ((IUserInfosViewModel)User.Shell).DataRefreshed);
            Assert.True(((IUserInfosViewModel)User.Shell).LoggedIn);
            // Signed in silently, the menu's My P-card goes straight to the page, with no sign-in
            // popup.
            returning.Do("menu");
            returning.Tap("button My P-card");
            WaitForPage("MyPCardPage");
            returning.WaitFor("INV-9002");
        }

        [Fact]
        public void SignInRefusesEmptyFieldsAndAContractOfAnotherCountry()
        {
            // The country is chosen as France, while the contract belongs to Belgium. Empty fields
            // are refused before the contract is checked.
            var user = OnLoginPage("France");
            user.Tap("tap SIGN IN");
            user.WaitFor("Please enter your login and password");
            user.Answer("ok");
            user.Type("Contract number", "BE100001");
            user.Type("Password", "Secret-1");
            user.Tap("tap SIGN IN");
            user.WaitFor("This contract does not belong to the selected country");
            user.Answer("ok");
            // No token was stored and the login page stays current, so neither refusal signed the
            // user in.
            Assert.Null(User.Shell.GetUserToken());
            Assert.Equal(Views + "LoginPage", Page());
        }

        [Fact]
        public void LinkingACardSetsThePasswordSignsInAndSignsInAgainAtTheNextStart()
        {
            var user = OnLoginPage();
            user.Tap("tap Link my P-card");
            // The link form's fields are addressed with parentheses, unlike the sign-in page's. A
            // mismatched confirmation is refused first, then an unknown card number.
            user.Type("(Contract number)", "BE100002");
            user.Type("(P-card number)", "7000100020001999");
            user.Type("(Password)", "Secret-3");
            user.Type("(Confirm the password)", "Secret-33");
            user.Tap("button SIGN UP");
            user.WaitFor("The passwords do not match");
            user.Answer("ok");
            user.Type("(Confirm the password)", "Secret-3");
            user.Tap("button SIGN UP");
            user.WaitFor("The information entered is wrong");
            user.Answer("ok");
            user.Type("(P-card number)", "7000100020001001");
            user.Tap("button SIGN UP");
            WaitForPage("MyPCardPage");
            // After linking, the stored password setting must not hold the new password in plain
            // text either.
            Assert.DoesNotContain("Secret-3", CrossSettings.Current.GetValueOrDefault("Password", ""));
            // Going back to the map and opening the menu shows Log out, which proves the session
            // is live before the restart.
            user.Tap("image back.png");
            user.WaitFor("pin ");
            user.Do("menu");
            user.WaitFor("Log out");

            var returning = new User(returning: true);
            returning.WaitFor("pin ");
            WaitUntil(() => ((IUserInfosViewModel)User.Shell).DataRefreshed);
            Assert.True(((IUserInfosViewModel)User.Shell).LoggedIn);
            // A server token can only be obtained with the password the link set. Reading the
            // customer with it proves the server holds that password for this contract.
            Assert.Equal("Dubois", Customer("BE100002", "Secret-3")["individualCustomerInfo"]["lastName"].ToString());
        }

        [Fact]
        public void SubscribingOpensTheSubscriptionPageOfTheCountryAndLanguage()
        {
            var user = OnLoginPage();
            user.Tap("tap Subscribe to a P-card");
            // Web views appear on screen as "web " followed by their address. The address carries
            // the chosen country and the app language.
            user.WaitFor("web https://www.subscribe-be.example/subscribe/en/");
        }

        [Fact]
        public void MyAccountShowsTheServersDataAndLogsOut()
        {
            var user = SignedIn("BE100001", "Secret-1");
            user.Tap("button My account");
            // WaitFor returns the whole My account screen once the birth-date label shows, so each
            // value is searched in that one snapshot.
            var account = user.WaitFor("Date of birth");
            foreach (var shown in new[] { "7000100010001001", "BE100001", "Meir 50", "2000 Antwerpen", "Peeters", "12/04/1985" })
                Assert.Contains(shown, account);

            // Saved unchanged, the details keep the server's birth date form.
            user.Tap("button Change my details");
            user.Tap("button Confirm");
            user.WaitFor("Your details have been changed");
            user.Answer("ok");
            WaitForPage("MyAccountPage");
            // The page shows the birth date as day/month/year, yet after saving the read-back
            // server value is still in year-month-day form.
            Assert.Equal("1985-04-12", Customer("BE100001", "Secret-1")["individualCustomerInfo"]["dateOfBirth"].ToString());

            // Answering No to the log-out question must leave My account open. Only Yes signs out,
            // clearing the token and the stored password and making LoggedIn false.
            user.Tap("button Log out");
            user.Answer("No");
            Assert.Equal(Views + "MyAccountPage", Page());
            user.Tap("button Log out");
            user.Answer("Yes");
            user.WaitFor("You are logged out");
            user.Answer("ok");
            Assert.Null(User.Shell.GetUserToken());
            Assert.Null(User.Shell.LoadPersistentPropertyAsync<string>("Password", null, true).Result);
            Assert.False(((IUserInfosViewModel)User.Shell).LoggedIn);
            user.WaitFor("pin ");
            user.Do("menu");
            // The menu is searched only after Settings appears on it. Once it has, Log out must be
            // absent.
            Assert.DoesNotContain("Log out", user.WaitFor("Settings"));
        }

        [Fact]
        public void ChangingThePasswordChangesItOnTheServerAndForTheSilentSignInAtTheNextStart()
        {
            // The finally block changes the password back on the server with a token for the new
            // one, so the contract's original password holds for later runs.
            try
            {
                var user = SignedIn("BE100003", "Secret-4");
                user.Tap("button My account");
                user.Tap("button Change my password");
                user.Type("(Current password)", "Secret-4");
                user.Type("(New password)", "Secret-44");
                user.Type("(Confirm the password)", "Secret-45");
                user.Tap("button Confirm");
                user.WaitFor("The passwords do not match");
                user.Answer("ok");
                // The confirmation now matches, so the wrong current password is the only error
                // left, and the server's refusal is what the alert reports.
                user.Type("(Current password)", "Wrong");
                user.Type("(Confirm the password)", "Secret-44");
                user.Tap("button Confirm");
                user.WaitFor("The password could not be changed");
                user.Answer("ok");
                user.Type("(Current password)", "Secret-4");
                user.Tap("button Confirm");
                user.WaitFor("Your password has been changed");
                user.Answer("ok");
                // A token obtained with the new password proves the server itself accepted the
                // change.
                Assert.NotNull(Token("BE100003", "Secret-44"));

                // The restart signs in silently with the stored credentials, which must now be the
                // new password.
                var returning = new User(returning: true);
                returning.WaitFor("pin ");
                WaitUntil(() => ((IUserInfosViewModel)User.Shell).DataRefreshed);
                Assert.True(((IUserInfosViewModel)User.Shell).LoggedIn);
            }
            finally
            {
                Send(HttpMethod.Post, "pcard/BE/contracts/BE100003/change-password", Token("BE100003", "Secret-44"), new JsonObject { ["oldPassword"] = "Secret-44", ["newPassword"] = "Secret-4" });
            }
        }

        [Fact]
        public void ChangedCompanyDetailsAreSavedEvenAfterTheSessionExpiredAndShownInMyAccount()
        {
            var user = SignedIn("BE100004", "Secret-5");
            user.Tap("button My account");
            var account = user.WaitFor("Contact fax");
            foreach (var shown in new[] { "7000100040001001", "Lambda logistics", "Kaai 3", "9000 Gent", "Contact title\nMr", "tom.janssens@mail.example" })   // the contact's card, past a pool card with no holder
                Assert.Contains(shown, account);

            user.Tap("button Change my details");
            // Entries are addressed by their current text, so after the e-mail is cut short the
            // same entry is found below by its new value.
            user.Type("entry \"tom.janssens@mail.example\"", "tom.janssens");
            user.Tap("button Confirm");
            user.WaitFor("Invalid e-mail address");
            user.Answer("ok");
            user.Type("entry \"tom.janssens\"", "tom.janssens@mail.example");
            user.Type("entry \"+32 9 000 00 04\"", "+32 9 000 00 44");
            user.Type("entry \"Mr\"", "Ms");
            // An invalid token is stored just before Confirm, so the save must get past a 401 and
            // still succeed.
            User.Shell.SetUserToken("expired-token", true).Wait();
            user.Tap("button Confirm");
            user.WaitFor("Your details have been changed");
            user.Answer("ok");
            WaitForPage("MyAccountPage");
            // Labels and values appear on consecutive screen lines, hence the newline inside the
            // expected text.
            Assert.Contains("Contact title\nMs", user.WaitFor("+32 9 000 00 44"));
            // The server's company record must hold the changed title and phone and the restored
            // e-mail.
            var company = Customer("BE100004", "Secret-5")["companyCustomerInfo"];
            Assert.Equal(("Ms", "+32 9 000 00 44", "tom.janssens@mail.example"), (company["contactPersonTitle"].ToString(), company["contactPersonTelephone"].ToString(), company["contactPersonEmail"].ToString()));
        }

        [Fact]
        public void FavouritesAskToSignInThenListOpenAndRemoveAndALaterSignInFromTheMenuGoesToMyPCard()
        {
            // This test removes car park 103 from the account's favourites. The finally block adds
            // it back through the server's API.
            try
            {
                var user = User.OnMainScreen();
                // The map reports its centre with four decimals, formatted invariantly like the
                // phone position from Host.PhoneHead. Waiting for it ensures the GPS fix arrived
                // before distances are computed.
                user.WaitFor(FormattableString.Invariant($"map centred on {Host.PhoneHead.Position.Latitude:0.####},{Host.PhoneHead.Position.Longitude:0.####}"));   // the GPS fix
                user.Do("menu");
                user.Tap("button My favourite car parks");
                user.WaitFor("You have no favourite car parks yet");
                // Edit asks signed-out users to sign in. Later dismisses the question; ok on the
                // second Edit opens the sign-in page, and signing in there returns to the
                // favourites page, not My P-card.
                user.Tap("button Edit");
                user.WaitFor("Please log in with your P-card");
                user.Answer("Later");
                user.Tap("button Edit");
                user.Answer("ok");
                user.Type("Contract number", "BE100001");
                user.Type("Password", "Secret-1");
                user.Tap("tap SIGN IN");
                WaitForPage("MyFavoriteParkings");
                Assert.Matches(@"Grand-Place \| Rue du Marché aux Herbes 1 \| 0\.\d+ km", user.WaitFor("Groenplaats | Groenplaats 1 |"));   // from the GPS fix, not from the first car park

                // In edit mode each favourite gets a Delete button. The helper taps the first
                // Delete below the Groenplaats line, which is that row's button.
                user.Tap("button Edit");
                user.WaitFor("button Delete");
                Do(user, "tap", "button Delete", after: "Groenplaats");
                WaitUntil(() => !user.Screen.Contains("Groenplaats"), "Groenplaats removed");
                // The server account must be left with 101 only, since 103 was removed, and the
                // app's own list must match.
                Assert.Equal(new[] { 101 }, Account("BE100001")["FavoriteParkings"].AsArray().Select(f => (int)f));
                Assert.Equal(new[] { "Grand-Place" }, Favourites());

                // The user logs out, then signs in again from the menu's My P-card. This later
                // sign-in must land on My P-card rather than on favourites.
                user.Tap("image back.png");
                user.Do("menu");
                user.Tap("button Log out");
                user.Answer("Yes");
                user.Answer("ok");
                user.Do("menu");
                user.Tap("button My P-card");
                user.Type("(Contract number)", "BE100001");
                user.Type("(Password)", "Secret-1");
                user.Tap("tap SIGN IN");
                WaitForPage("MyPCardPage");

                user.Tap("image back.png");
                user.Do("menu");
                user.Tap("button My favourite car parks");
                // Tapping a favourite opens the map module's details view. It lies outside the
                // account namespace, so its full type name is given.
                user.Tap("Grand-Place | Rue du Marché");
                WaitForPage("CyviTec.Map.Views.DetailsView", full: true);
            }
            finally
            {
                Send(HttpMethod.Post, "api/accounts/AddFavoriteParking/BE100001/103", null, null);
            }
        }

        [Fact]
        public void PartnerBuildInAustriaOpensTheAustrianMyPCardPage()
        {
            // With application identifier 1 and Austria chosen, My P-card opens a web page instead
            // of the native pages.
            var user = User.OnMainScreen("Austria", applicationIdentifier: 1);
            user.Do("menu");
            user.Tap("button My P-card");
            user.WaitFor("web https://www.my-parking-at.example/p-card");
        }

        [Fact]
        public void AfterA401MyPCardSignsInAgainSilentlyAndShowsTheData()
        {
            var user = SignedIn("BE100001", "Secret-1");
            user.Tap("image back.png");
            user.WaitFor("pin ");
            // An invalid token is stored while the user is on the map. Opening My P-card must then
            // sign in again without leaving the page.
            User.Shell.SetUserToken("expired-token", true).Wait();
            user.Do("menu");
            user.Tap("button My P-card");
            WaitForPage("MyPCardPage");
            user.Tap("button Loyalty credits");
            user.WaitFor("P-card | BE | 01/06/2026");
            Assert.Equal(Views + "MyPCardPage", Page());
            // The token held afterwards is a new one.
            Assert.NotEqual("expired-token", User.Shell.GetUserToken());
        }

        #region Helpers

        /// <summary>
        /// A first start in the country, then the menu's My P-card, through the P-card popup to the sign-in page.
        /// </summary>
        private static User OnLoginPage(string country = "Belgium")
        {
            // A first start in the chosen country. The popup's SIGN IN button leads to the login
            // page.
            var user = User.OnMainScreen(country);
            user.Do("menu");
            user.Tap("button My P-card");
            user.Tap("button SIGN IN");
            WaitForPage("LoginPage");
            return user;
        }

        /// <summary>
        /// Always signs in in Belgium, with private credentials.
        /// </summary>
        private static User SignedIn(string contract, string password)
        {
            var user = OnLoginPage();
            user.Type("Contract number", contract);
            user.Type("Password", password);
            user.Tap("tap SIGN IN");
            WaitForPage("MyPCardPage");
            return user;
        }

        /// <summary>
        /// Returns null when the property is missing or not a collection of Parking. Compared with
        /// an expected array, null fails the assertion.
        /// </summary>
        private static string[] Favourites() =>
            (User.Shell.GetApplicationProperty("FavoriteParkingsList") as ObservableCollection<Parking>)?.Select(p => p.nameField).ToArray();

        /// <summary>
        /// Picks the start and end dates on My P-card (the first and second date pickers), the second once
        /// the list has reloaded for the first, as a user sees it do.
        /// </summary>
        private static void Dates(User user, string start, string end)
        {
            // WaitFor waits until any date picker shows. The regex then collects their element
            // numbers in screen order: the first is the start date, the second the end date.
            var pickers = Regex.Matches(user.WaitFor("] date "), @"\[(\d+)\] date ").Select(m => m.Groups[1].Value).ToList();
            user.Do($"date {pickers[0]} {start}");
            // The shell's IsBusy covers the reload the start date triggers.
            WaitUntil(() => !User.Shell.IsBusy, "the reload");
            user.Do($"date {pickers[1]} {end}");
        }

        private static string Total(string screen)
        {
            // FindIndex gives -1 when no line reads Total, which makes this return the first line.
            // That never equals an expected amount, so WaitForTotal keeps polling. Lines "Total"
            // then " 12.80 " give "12.80".
            var lines = screen.Split('\n');
            return lines[Array.FindIndex(lines, l => l.Trim() == "Total") + 1].Trim();
        }

        private static string WaitForTotal(User user, string total, string text)
        {
            string screen = null;
            // The screen is assigned inside the condition, so the snapshot returned is the one
            // that satisfied it, not a later read.
            WaitUntil(() => (screen = user.Screen).Contains(text) && Total(screen) == total, "total " + total);
            return screen;
        }

        /// <summary>
        /// Item rows start with their element number in brackets followed by "item ".
        /// </summary>
        private static IEnumerable<string> Items(string screen) =>
            screen.Split('\n').Where(l => Regex.IsMatch(l, @"^\[\d+\] item "));

        /// <summary>
        /// Columns are counted from 0. Invariant parsing reads "6.40" the same whatever the thread
        /// culture.
        /// </summary>
        private static double Amount(string item, int column) => double.Parse(item.Split(" | ")[column], CultureInfo.InvariantCulture);

        /// <summary>
        /// Runs the command on the first element holding the text that comes after the line holding another.
        /// </summary>
        private static void Do(User user, string command, string text, string after)
        {
            var lines = user.Screen.Split('\n');
            // When no line holds the anchor text, FindIndex returns -1 and Skip(-1) skips nothing,
            // so the whole screen is searched. First throws when no later line holds the text.
            var line = lines.Skip(Array.FindIndex(lines, l => l.Contains(after))).First(l => l.Contains(text));
            // The element number in brackets on the found line becomes the command's argument.
            user.Do($"{command} {Regex.Match(line, @"\[(\d+)\]").Groups[1].Value}");
        }

        /// <summary>
        /// Full type name of the platform's current page, or null when there is none.
        /// </summary>
        private static string Page() => XamarinFormsPlatform.Platform.CurrentPage?.GetType().FullName;

        private static void WaitForPage(string page, bool full = false)
        {
            page = full ? page : Views + page;
            WaitUntil(() => Page() == page, page);
        }

        private static void WaitUntil(Func<bool> condition, string what = null)
        {
            // Polls every 100 ms for up to 20 s. On timeout the message carries the current page
            // and every error the platform recorded, to show why the app stalled.
            for (var end = DateTime.Now.AddSeconds(20); !condition(); Thread.Sleep(100))
            {
                if (DateTime.Now > end)
                    throw new TimeoutException((what ?? "condition") + " not reached; current page " + Page() + "\nErrors: " + string.Join("\n", XamarinFormsPlatform.Platform.Errors));
            }
        }

        #endregion

        #region The back end, as the server holds the data

        /// <summary>
        /// Sends synchronously with an optional bearer token and JSON body. It returns the parsed
        /// body only for a successful status with non-empty content, and null otherwise.
        /// </summary>
        private static JsonNode Send(HttpMethod method, string path, string token, JsonNode body)
        {
            using var http = new HttpClient();
            var request = new HttpRequestMessage(method, DataServer.Url.TrimEnd('/') + "/" + path);
            if (token != null)
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            if (body != null)
                request.Content = new StringContent(body.ToJsonString(), System.Text.Encoding.UTF8, "application/json");
            var response = http.Send(request);
            var text = response.Content.ReadAsStringAsync().Result;
            return response.IsSuccessStatusCode && text.Length > 0 ? JsonNode.Parse(text) : null;
        }

        private static string Token(string contract, string password)
        {
            using var http = new HttpClient();
            // Resource-owner password grant against the server's token endpoint, with the test
            // client id.
            var response = http.PostAsync(DataServer.Url.TrimEnd('/') + "/pcard/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["client_id"] = "tests", ["grant_type"] = "password", ["username"] = contract, ["password"] = password,
            })).Result;
            // Null when the server refuses the credentials, so Assert.NotNull on it checks that a
            // password works.
            return response.IsSuccessStatusCode ? (string)JsonNode.Parse(response.Content.ReadAsStringAsync().Result)["access_token"] : null;
        }

        /// <summary>
        /// Always reads through the Belgian contract path.
        /// </summary>
        private static JsonNode Customer(string contract, string password) =>
            Send(HttpMethod.Get, $"pcard/BE/contracts/{contract}/customer", Token(contract, password), null);

        /// <summary>
        /// Unauthenticated read of the account record. A failed call makes Send return null, and
        /// the indexer then throws.
        /// </summary>
        private static JsonNode Account(string number) =>
            Send(HttpMethod.Get, "api/accounts/GetAccount/" + number, null, null)["ServiceResultData"];

        #endregion
    }
}
