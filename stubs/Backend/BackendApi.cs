/*
 * Stand-in for the in-house back-end API (production base https://backend.example/api/, and the
 * subscription endpoint): translations, car parks, news, price simulation, feedback, push
 * registrations and accounts with favourite car parks. Every /api answer is a ServiceResult
 * envelope; a refused request is a failure envelope (HTTP 200), as the agents expect.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CyviTec.Backend
{
    internal static class BackendApi
    {
        // Language codes of the app ("en", "nl-NL", ...) as the Translation fields name them.
        static readonly string[] Languages = { "EN", "FR", "NL", "NLNL", "DE", "IT", "ES", "RO", "PL", "LT" };

        public static void Map(WebApplication app)
        {
            var translations = BackendServer.Seed("translations").AsObject();
            var parkingSeed = BackendServer.Seed("parkings");
            var facilities = parkingSeed["facilities"];
            var parkings = parkingSeed["parkings"].AsArray();
            var news = BackendServer.Seed("news").AsArray();
            var accounts = BackendServer.Seed("accounts").AsArray();
            var registrations = BackendServer.Seed("notifications").AsArray();
            var feedbacks = BackendServer.Seed("feedback").AsArray();
            var subscriptions = new JsonArray();
            var confirmationEmails = new List<string>();

            var api = app.MapGroup("/api");

            #region Translations

            api.MapGet("/translations/GetTranslationsNonContent", () =>
            {
                var columns = translations["languages"].AsArray().Select(l => "Text" + (string)l).ToList();
                return Success(translations["texts"].AsObject().Select(t => new JsonObject
                {
                    ["Key"] = t.Key,
                    ["Value"] = new JsonObject(columns.Select((c, i) => KeyValuePair.Create(c, t.Value[i]?.DeepClone())))
                }).ToList());
            });

            #endregion

            #region Parkings

            api.MapGet("/parkings/GetParkings/{languageCode}", (string languageCode) =>
            {
                string language = languageCode.Replace("-", "").ToUpperInvariant(), field = "Text" + language;
                if (!Languages.Contains(language))
                    return Failure("UnknownLanguage", "Unknown language " + languageCode);
                var list = new JsonArray();
                foreach (var seed in parkings)
                {
                    var parking = seed.DeepClone().AsObject();
                    parking.Remove("Tariff");
                    // The seed gives the coordinates as text; the app also reads them as numbers.
                    parking["latFieldAsDouble"] = double.Parse((string)parking["latField"], CultureInfo.InvariantCulture);
                    parking["lonFieldAsDouble"] = double.Parse((string)parking["lonField"], CultureInfo.InvariantCulture);
                    parking["Facilities"] = new JsonArray(parking["Facilities"].AsArray().Select(code =>
                    {
                        var facility = facilities[(string)code].DeepClone();
                        facility["ISO"] = (string)parking["countryField"]["codeField"];
                        facility["Name"]["TextToDisplay"] = (facility["Name"][field] ?? facility["Name"]["TextEN"])?.DeepClone();
                        return facility;
                    }).ToArray());
                    list.Add(parking);
                }
                return Success(list);
            });

            api.MapGet("/parkings/GetParkingCodes", () =>
                Success(parkings.Select(p => new JsonObject { ["Id"] = (string)p["idField"], ["Code"] = (string)p["Code"] }).ToList()));

            #endregion

            #region PriceSimulator

            api.MapPost("/pricesimulator/GetPriceSimulator", (JsonObject request) =>
            {
                var parking = parkings.FirstOrDefault(p => (string)p["Code"] == (string)request["CarParkCode"]);
                return Success(Price(parking?["Tariff"], (DateTime)request["DateIn"], (DateTime)request["DateOut"]));
            });

            #endregion

            #region News

            api.MapGet("/news/GetNews/{languageCode}", (string languageCode) =>
                Success(news.Where(n => Same(n["Language"], languageCode)).ToList()));

            // Without parameters, those last sent for the guid choose the news.
            api.MapPost("/news/GetNews", (JsonObject user) =>
            {
                lock (registrations)
                {
                    var parameters = user["parameters"] ?? Registration(registrations, (string)user["Guid"])?["parameters"];
                    return Success(news.Where(n => (parameters?["Language"] == null || Same(n["Language"], (string)parameters["Language"]))
                                                && (parameters?["Country"] == null || Same(n["Country"], (string)parameters["Country"]))).ToList());
                }
            });

            #endregion

            #region FeedBack

            api.MapPost("/feedback/SendFeedback", (JsonObject feedback) =>
            {
                if (string.IsNullOrWhiteSpace((string)feedback["Text"]))
                    return Failure("NoFeedbackText", "The feedback has no text");
                lock (feedbacks)
                    feedbacks.Add(feedback);
                return Success(true);
            });

            api.MapGet("/feedback/GetFeedbacks", () =>
            {
                lock (feedbacks)
                    return Success(feedbacks.DeepClone());
            });

            #endregion

            #region Notifications

            api.MapPost("/notifications/RegisterGuid/{guid}", (string guid) =>
            {
                lock (registrations)
                {
                    if (Registration(registrations, guid) == null)
                        registrations.Add(new JsonObject { ["Guid"] = guid, ["parameters"] = new JsonObject() });
                    return Success(true);
                }
            });

            // Merges the parameters into those held for the guid; false for a guid never registered.
            api.MapPost("/notifications/SendCustomParameters", (JsonObject user) =>
            {
                lock (registrations)
                {
                    var registration = Registration(registrations, (string)user["Guid"]);
                    if (registration == null)
                        return Success(false);
                    foreach (var parameter in user["parameters"]?.AsObject() ?? new JsonObject())
                        registration["parameters"][parameter.Key] = parameter.Value?.DeepClone();
                    return Success(true);
                }
            });

            api.MapGet("/notifications/GetRegistration/{guid}", (string guid) =>
            {
                lock (registrations)
                {
                    var registration = Registration(registrations, guid);
                    return registration == null ? Failure("UnknownGuid", "Unknown guid " + guid) : Success(registration.DeepClone());
                }
            });

            #endregion

            #region Accounts

            // An unknown account number gives an account without number, which the app then adds.
            api.MapGet("/accounts/GetAccount/{accountNumber}", (string accountNumber) =>
            {
                lock (accounts)
                    return Success(Account(accounts, accountNumber)?.DeepClone() ?? new JsonObject { ["Id"] = 0 });
            });

            api.MapPost("/accounts/AddAccount", (JsonObject account) =>
            {
                lock (accounts)
                {
                    string number = (string)account["AccountNumber"];
                    if (string.IsNullOrWhiteSpace(number) || Account(accounts, number) != null)
                        return Failure("InvalidAccount", "No account number, or the account exists");
                    account["Id"] = accounts.Max(a => (int)a["Id"]) + 1;
                    account["FavoriteParkings"] ??= new JsonArray();
                    accounts.Add(account);
                    return Success(null);
                }
            });

            api.MapPost("/accounts/AddFavoriteParking/{accountNumber}/{idParking:int}", (string accountNumber, int idParking) =>
                EditFavorites(accounts, accountNumber, favorites =>
                {
                    if (!favorites.Any(f => (int)f == idParking))
                        favorites.Add(idParking);
                }));

            api.MapDelete("/accounts/RemoveFavoriteParking/{accountNumber}/{idParking:int}", (string accountNumber, int idParking) =>
                EditFavorites(accounts, accountNumber, favorites =>
                {
                    foreach (var favorite in favorites.Where(f => (int)f == idParking).ToList())
                        favorites.Remove(favorite);
                }));

            // No mail leaves this machine: the addresses a confirmation was asked for are kept.
            api.MapPost("/accounts/SendConfirmationEmail/{email}", (string email) =>
            {
                lock (confirmationEmails)
                    confirmationEmails.Add(email);
                return Success(null);
            });

            #endregion

            #region Subscriptions

            // Plain JSON: the answer is the new subscription's id as a JSON string.
            app.MapPost("/v1/subscriptions/{countryCode}", (string countryCode, JsonObject subscription) =>
            {
                string id = Guid.NewGuid().ToString();
                subscription["SubscriptionId"] = id;
                subscription["Country"] = countryCode;
                lock (subscriptions)
                    subscriptions.Add(subscription);
                return Results.Json(id);
            });

            #endregion
        }

        #region Helpers

        static IResult Success(object data)
        {
            return Results.Json(new { ServiceResultType = 1, ServiceResultMessage = (string)null, ServiceResultData = data });
        }

        static IResult Failure(string errorCode, string message)
        {
            return Results.Json(new
            {
                ServiceResultType = 0,
                ServiceResultMessage = message,
                ServiceException = new { ServiceExceptionType = 1, ServiceExceptionMessage = message, ErrorCode = errorCode }
            });
        }

        static bool Same(JsonNode node, string text)
        {
            return string.Equals((string)node, text, StringComparison.OrdinalIgnoreCase);
        }

        static JsonNode Registration(JsonArray registrations, string guid)
        {
            return registrations.FirstOrDefault(r => (string)r["Guid"] == guid);
        }

        static JsonNode Account(JsonArray accounts, string accountNumber)
        {
            return accounts.FirstOrDefault(a => (string)a["AccountNumber"] == accountNumber);
        }

        static IResult EditFavorites(JsonArray accounts, string accountNumber, Action<JsonArray> edit)
        {
            lock (accounts)
            {
                var account = Account(accounts, accountNumber);
                if (account == null)
                    return Failure("UnknownAccount", "Unknown account " + accountNumber);
                edit(account["FavoriteParkings"].AsArray());
                return Success(null);
            }
        }

        /// <summary>
        /// Price of a stay from the car park's tariff: free up to freeMinutes, then each started hour
        /// at perHour, each 24 hours capped at dailyMax; -1 without a tariff or for no stay.
        /// </summary>
        static decimal Price(JsonNode tariff, DateTime dateIn, DateTime dateOut)
        {
            if (tariff == null || dateOut <= dateIn)
                return -1;
            double minutes = (dateOut - dateIn).TotalMinutes;
            if (minutes <= (double)tariff["freeMinutes"])
                return 0;
            decimal perHour = (decimal)tariff["perHour"], dailyMax = (decimal)tariff["dailyMax"];
            int days = (int)(minutes / 1440);
            return days * dailyMax + Math.Min(dailyMax, (decimal)Math.Ceiling((minutes - days * 1440) / 60) * perHour);
        }

        #endregion
    }
}
