/*
 * The data jobs through the operations (CyviTec.Operations) as the app calls them, against the back-end stand-in:
 * its answers, the rules it applies, and the error paths the callers rely on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Operations;
using CyviTec.Operations.Account;
using CyviTec.Operations.FeedBack;
using CyviTec.Operations.IxrevoApi;
using CyviTec.Operations.MapGoogleApi;
using CyviTec.Operations.News;
using CyviTec.Operations.Parking;
using CyviTec.Operations.PriceSimulator;
using CyviTec.Operations.TranslationsNonContent;
using Microsoft.Practices.Unity;
using TalraNix.Communication.Classes;
using TalraNix.Communication.Exceptions;
using TalraNix.Infrastructure.Classes;
using Xunit;

namespace CyviTec.Tests.Data
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from a fresh container that
    /// holds only the HttpClient aimed at DataServer.Url, and registrations from one test never
    /// reach another.
    /// </summary>
    public class OperationsTests
    {
        public OperationsTests() => DataServer.UseContainer();

        /// <summary>
        /// Reads a server endpoint directly with the same registered client, bypassing the
        /// operations, so a test can check what the server actually stored after a write.
        /// </summary>
        static Task<string> Read(string path) => TalraNixApplication.Container.Resolve<HttpClient>().GetStringAsync(path);

        [Fact]
        public async Task TranslationsCarryEveryLanguage()
        {
            // Single throws if the "Warning" key is missing or appears twice, so the test also
            // checks that the key is unique.
            var warning = (await TranslationsNonContentOperations.GetTranslationsNonContent()).Single(t => t.Key == "Warning").Value;
            Assert.Equal(new[] { "Warning", "Attention", "Let op", "Achtung" }, new[] { warning.TextEN, warning.TextFR, warning.TextNL, warning.TextDE });
        }

        [Fact]
        public async Task CarParksComeInTheLanguageAskedAndAnUnknownLanguageIsRefused()
        {
            var parkings = await ParkingOperations.GetParkings("de");
            // Distinct and OrderBy make the check independent of how many car parks each country
            // has and of the order the server returns them in.
            Assert.Equal(new[] { "BE", "DE", "FR", "NL" }, parkings.Select(p => p.countryField.codeField).Distinct().OrderBy(c => c));
            var opera = parkings.Single(p => p.Code == "FR-PAR-01");
            // Compares the name, latitude and first facility together, which shows that the
            // facility text comes back in the German asked for.
            Assert.Equal(("Opéra", 48.8722, "Aufzug"), (opera.Name, opera.latFieldAsDouble, opera.Facilities[0].Name.TextToDisplay));
            // The parking codes must match the car parks one for one and in the same order, not
            // merely as a set.
            Assert.Equal(parkings.Select(p => p.Code), (await ParkingOperations.GetParkingCodes()).Select(c => c.Code));
            // An unknown language code surfaces as a ServiceException rather than an empty list.
            await Assert.ThrowsAsync<ServiceException>(() => ParkingOperations.GetParkings("xx"));
        }

        [Fact]
        public async Task NewsAreThoseOfTheLanguage()
        {
            // Only the English items are expected, and their ids must come in exactly this order.
            Assert.Equal(new[] { 3, 7, 9 }, (await NewsOperations.GetNews("en")).Select(n => n.Id));
        }

        /// <summary>
        /// The last value is the expected price, and -1 means no tariff is known for the code. In
        /// the second row the stay lasts 27 h 05 min: one full day charged at its cap, then 3 h 05
        /// min left over, which counts as 4 started hours.
        /// </summary>
        [Theory]
        [InlineData("BE-BRU-01", "2026-12-24T10:00", "2026-12-24T10:15", 0)]      // within the free minutes
        [InlineData("BE-BRU-01", "2026-12-24T10:00", "2026-12-25T13:05", 37.8)]   // a capped day, then 4 started hours
        [InlineData("XX-UNKNOWN", "2026-12-24T10:00", "2026-12-24T12:00", -1)]     // no tariff
        public async Task PriceFollowsTheTariff(string code, string arrival, string departure, decimal price)
        {
            // DateTime.Parse reads the strings without an offset, so they are taken as local
            // times; only the car park code and the two times change between rows.
            var request = new CalculateResult { CarParkCode = code, DateIn = DateTime.Parse(arrival), DateOut = DateTime.Parse(departure), ProfileName = "IPK", LanguageCode = "fr" };
            // The expected price is compared as a decimal, so 37.8 must match exactly with no
            // rounding tolerance.
            Assert.Equal(price, await PriceSimulatorOperations.GetPriceSimulator(request));
        }

        [Fact]
        public async Task FeedbackIsKeptAndOneWithoutTextIsRefused()
        {
            // Returns true once the server accepts the feedback; the image bytes travel with it.
            Assert.True(await FeedBackOperations.SendFeedback(new FeedBack { Text = "Great app", Email = "a@b.example", Iso = "NL", Image = new FeedBackImage { Name = "FeedbackPicture.jpg", Bytes = new byte[] { 1, 2 } } }));
            // Reads the raw JSON list back to confirm the feedback was stored, not just
            // acknowledged.
            Assert.Contains("\"Text\":\"Great app\"", await Read("/api/feedback/GetFeedbacks"));
            // Text that is only whitespace counts as empty and is refused with a ServiceException.
            await Assert.ThrowsAsync<ServiceException>(() => FeedBackOperations.SendFeedback(new FeedBack { Text = " " }));
        }

        [Fact]
        public async Task PushParametersAreMergedIntoTheRegistration()
        {
            // A new GUID guarantees that no registration exists yet for this device.
            string guid = Guid.NewGuid().ToString();
            // Parameters sent for a GUID that is not registered are refused with false.
            Assert.False(await NotificationsOperations.SendCustomParameters(guid, new Dictionary<object, object> { { "Country", "BE" } }));
            Assert.True(await NotificationsOperations.RegisterGuid(guid));
            Assert.True(await NotificationsOperations.SendCustomParameters(guid, new Dictionary<object, object> { { "Language", "FR" }, { "Country", "BE" } }));
            // The second call changes Country from BE to NL and adds AcceptNotifications while
            // keeping Language, so values are merged key by key rather than replaced wholesale.
            Assert.True(await NotificationsOperations.SendCustomParameters(guid, new Dictionary<object, object> { { "Country", "NL" }, { "AcceptNotifications", false } }));
            // The expected JSON fixes both the merged values and their key order: first-seen keys
            // stay in place and new keys are appended.
            Assert.Contains("{\"Language\":\"FR\",\"Country\":\"NL\",\"AcceptNotifications\":false}", await Read("/api/notifications/GetRegistration/" + guid));
        }

        [Fact]
        public async Task AnUnknownAccountIsAddedThenKeepsItsFavourites()
        {
            // An unknown account number gives back an account object with a null AccountNumber,
            // not null itself, so the caller can fill it in and add it.
            var account = await AccountOperations.GetAccount("NL900001");
            Assert.Null(account.AccountNumber);
            account.AccountNumber = "NL900001";
            await AccountOperations.AddAccount(account);
            await AccountOperations.AddFavoriteParking("NL900001", 401);
            await AccountOperations.AddFavoriteParking("NL900001", 402);
            // After adding 401 and 402 and removing 401, only 402 should remain.
            await AccountOperations.RemoveFavoriteParking("NL900001", 401);
            Assert.Equal(new[] { 402 }, (await AccountOperations.GetAccount("NL900001")).FavoriteParkings);
            // Favourites for an account that does not exist are refused with a ServiceException.
            await Assert.ThrowsAsync<ServiceException>(() => AccountOperations.AddFavoriteParking("NOBODY", 401));
        }

        [Fact]
        public async Task PrivateAndBusinessSignInGiveTheirData()
        {
            // This is a password grant with the customer's number and password, asking for the
            // manage-contracts scope.
            string token = await IxrevoApiOperations.GetToken("levelapp_password", "password", "manage-contracts", "BE100001", "Secret-1");
            Assert.True(await IxrevoApiOperations.TestTokenIsValid(token));
            Assert.Equal(new[] { "7000100010001001" }, (await IxrevoApiOperations.GetContract("BE100001", "BE", token)).cardsNumber);
            Assert.Equal("Anna", (await IxrevoApiOperations.GetCards("BE100001", "BE", token))[0].cardHolderFirstName);
            Assert.Equal("DirectDebit", (await IxrevoApiOperations.GetPaymentInfo("BE100001", "BE", token)).paymentMethod);
            // Sums each loyalty's remaining value, its initial value minus what was used, across
            // all loyalties.
            Assert.Equal(22.5, (await IxrevoApiOperations.GetLoyalties("BE100001", "BE", token)).Sum(l => l.InitialValue - l.UsedValue));
            Assert.Equal("Volvo", (await IxrevoApiOperations.GetDriversInfo("BE100001", "BE", token))[0].carBrand);
            var transactions = await IxrevoApiOperations.GetPaymentTransactions("BE100001", "BE", new DateTime(2026, 11, 1), new DateTime(2026, 12, 10), token);
            // The statuses must come back in this order for the given date range.
            Assert.Equal(new[] { "Paid", "Rejected", "Waiting" }, transactions.Select(t => t.status));

            var customer = await IxrevoApiOperations.GetCustomerInfo("BE100001", "BE", token);
            customer.individualCustomerInfo.mobile = "+32 470 99 99 99";
            // Changes one field on the fetched customer and sends the whole object back; the
            // re-read below proves the change was saved.
            await IxrevoApiOperations.UpdateCustomerInfo(customer, "BE100001", "BE", token);
            Assert.Equal("+32 470 99 99 99", (await IxrevoApiOperations.GetCustomerInfo("BE100001", "BE", token)).individualCustomerInfo.mobile);

            // A client-credentials grant needs no customer or password, so only three arguments
            // are passed.
            string business = await IxrevoApiOperations.GetToken("levelapp_client", "client_credentials", "view-invoices");
            Assert.Equal(new[] { "9001", "9002" }, (await IxrevoApiOperations.GetInvoices("CB500100", "7000500010001001", "BE", business)).Select(i => i.Id));
        }

        [Fact]
        public async Task RefusalsAreNullOrFalseAndABadTokenIsUnauthorized()
        {
            // A wrong password gives a null token rather than an exception.
            Assert.Null(await IxrevoApiOperations.GetToken("levelapp_password", "password", "manage-contracts", "BE100001", "wrong"));
            string token = await IxrevoApiOperations.GetToken("levelapp_client", "client_credentials", "view-invoices");
            // A contract asked for under the wrong country is returned as null.
            Assert.Null(await IxrevoApiOperations.GetContract("BE100001", "FR", token));
            // A card that belongs to a different customer is also refused with null.
            Assert.Null(await IxrevoApiOperations.GetInvoices("CB500100", "7000100010001001", "BE", token));
            Assert.False(await IxrevoApiOperations.TestTokenIsValid(null));
            Assert.False(await IxrevoApiOperations.TestTokenIsValid("expired-or-unknown"));
            // Unlike the token check, which returns false, a data call with a bad token throws
            // UnauthorizedException.
            await Assert.ThrowsAsync<UnauthorizedException>(() => IxrevoApiOperations.GetCards("BE100001", "BE", "expired-or-unknown"));
        }

        [Fact]
        public async Task PasswordIsResetWithACardOfTheContractThenChanged()
        {
            // The client token for the reset carries the manage-account scope and no customer
            // credentials.
            string token = await IxrevoApiOperations.GetToken("YOUR_CLIENT_ID", "client_credentials", "manage-account", null, null);
            // The card is not on FR200001's contract, so the reset is refused with null and the
            // password is left unchanged.
            Assert.Null(await IxrevoApiOperations.ResetPassword("FR200001", "7000100010001001", "Reset-1", "FR", token));
            // A card on the contract lets the reset go through, and the account number is
            // returned.
            Assert.Equal("FR200001", await IxrevoApiOperations.ResetPassword("FR200001", "7000200010001001", "Reset-1", "FR", token));
            token = await IxrevoApiOperations.GetToken("levelapp_password", "password", "manage-account", "FR200001", "Reset-1");

            // A wrong current password throws UnexpectedException, not ServiceException, and
            // leaves the password as it was, which is why the next call can still use Reset-1.
            await Assert.ThrowsAsync<UnexpectedException>(() => IxrevoApiOperations.ChangePassword("FR200001", "Secret-2", "Changed-1", "FR", token));
            await IxrevoApiOperations.ChangePassword("FR200001", "Reset-1", "Changed-1", "FR", token);
            Assert.NotNull(await IxrevoApiOperations.GetToken("levelapp_password", "password", "manage-account", "FR200001", "Changed-1"));
        }

        [Fact]
        public async Task PlacesComeNearestFirstWithTheirWalkingTime()
        {
            // The location is passed as "latitude,longitude", and the results are expected nearest
            // first.
            var places = await MapGoogleApiOperations.GetPointOfInterestAsync("theater", "48.8722,2.3319");
            Assert.Equal(new[] { "Palais Garnier", "Théâtre de la Monnaie" }, places.Select(p => p.Name));
            // A category with no matching place gives an empty list, not null.
            Assert.Empty(await MapGoogleApiOperations.GetPointOfInterestAsync("zoo", "48.8722,2.3319"));

            // Grand-Place car park to the Monnaie theatre: 234 m, at 5 km/h.
            var element = (await MapGoogleApiOperations.GetMatrixDistance("origins=50.8476,4.3540&destinations=50.8497,4.3537")).rows[0].elements[0];
            // 5 km/h is about 1.389 m/s, so 234 m takes about 168.5 s and the expected value of
            // 168 keeps the whole seconds; 168 s is 2.8 min, shown as "3 mins".
            Assert.Equal((234, 168, "3 mins"), (element.distance.value, element.duration.value, element.duration.text));
        }
    }
}
