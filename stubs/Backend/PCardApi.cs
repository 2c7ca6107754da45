/*
 * Stand-in for the P-card back-office API (production base https://api.pcard.example/pcard/), in
 * plain JSON: OAuth tokens for a private contract (contract number + password) or for the
 * application (client credentials), then, with a valid Bearer token (401 otherwise), a contract's
 * data per country, a business customer's invoices per P-card, and password reset and change.
 * Unknown contracts and customers are 404, refused requests 400/403.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CyviTec.Backend
{
    internal static class PCardApi
    {
        static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);

        public static void Map(WebApplication app)
        {
            var seed = BackendServer.Seed("pcard");
            var contracts = seed["contracts"].AsArray();
            var customers = seed["customers"].AsArray();
            // Issued tokens: the contract number they were issued for ("" for the application) and their expiry.
            var tokens = new Dictionary<string, (string Subject, string Scope, DateTime Expires)>();

            var pcard = app.MapGroup("/pcard");

            pcard.MapPost("/connect/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                string subject;
                // Any non-empty client_id gets an application token, and the password grant checks
                // only the contract number and password. No client_secret or other client
                // authentication is asked for, although the OAuth 2.0 token endpoint requires it
                // for confidential clients.
                if (form["grant_type"] == "client_credentials" && !string.IsNullOrEmpty(form["client_id"]))
                    subject = "";
                else if (form["grant_type"] == "password")
                {
                    lock (contracts)
                        subject = (string)contracts.FirstOrDefault(c => (string)c["contractNumber"] == form["username"] && (string)c["password"] == form["password"])?["contractNumber"];
                    if (subject == null)
                        return Results.BadRequest(new { error = "invalid_grant" });
                }
                else
                    return Results.BadRequest(new { error = "unsupported_grant_type" });

                string token = Guid.NewGuid().ToString("N");
                lock (tokens)
                    tokens[token] = (subject, form["scope"], DateTime.UtcNow + TokenLifetime);
                return Results.Json(new { access_token = token, token_type = "Bearer", expires_in = (int)TokenLifetime.TotalSeconds, scope = (string)form["scope"] });
            });

            var secured = pcard.MapGroup("").AddEndpointFilter(async (context, next) =>
            {
                string header = context.HttpContext.Request.Headers.Authorization;
                bool valid;
                lock (tokens)
                    valid = header != null && header.StartsWith("Bearer ") && tokens.TryGetValue(header.Substring(7), out var t) && t.Expires > DateTime.UtcNow;
                return valid ? await next(context) : Results.Unauthorized();
            });

            secured.MapGet("/connect/userinfo", (HttpRequest request) =>
            {
                lock (tokens)
                {
                    var token = tokens[request.Headers.Authorization.ToString().Substring(7)];
                    return Results.Json(new { sub = token.Subject, scope = token.Scope });
                }
            });

            #region Contracts

            secured.MapGet("/{countryCode}/contracts/{id}", (string countryCode, string id) =>
                WithContract(contracts, countryCode, id, c =>
                {
                    var contract = c["contract"].DeepClone().AsObject();
                    contract["contractNumber"] = id;
                    contract["cardsNumber"] = new JsonArray(c["cards"].AsArray().Select(card => (JsonNode)(string)card["number"]).ToArray());
                    return Results.Json(contract);
                }));

            foreach (var part in new[] { "customer", "cards", "drivers", "payment-info", "loyalties" })
                secured.MapGet("/{countryCode}/contracts/{id}/" + part, (string countryCode, string id) =>
                    WithContract(contracts, countryCode, id, c => Results.Json(c[part].DeepClone())));

            secured.MapPost("/{countryCode}/contracts/{id}/customer", (string countryCode, string id, JsonObject customer) =>
                WithContract(contracts, countryCode, id, c =>
                {
                    c["customer"] = customer;
                    return Results.Json(customer.DeepClone());
                }));

            secured.MapGet("/{countryCode}/contracts/{id}/payment-transactions", (string countryCode, string id, DateTime startDate, DateTime endDate) =>
                WithContract(contracts, countryCode, id, c => Results.Json(new
                {
                    paymentTransactions = c["paymentTransactions"].AsArray()
                        .Where(t => (DateTime)t["datePayment"] >= startDate && ((DateTime)t["datePayment"]).Date <= endDate.Date)
                        .Select(t => t.DeepClone()).ToList()
                })));

            #endregion

            #region Passwords

            // The P-card number proves the holder; the answer is the contract number.
            secured.MapPost("/{countryCode}/contracts/{id}/reset-password", (string countryCode, string id, JsonObject request) =>
                WithContract(contracts, countryCode, id, c =>
                {
                    if (!c["cards"].AsArray().Any(card => (string)card["number"] == (string)request["pCardNumber"]) || string.IsNullOrEmpty((string)request["newPassword"]))
                        return Results.BadRequest(new { error = "The P-card is not one of the contract's cards" });
                    c["password"] = (string)request["newPassword"];
                    return Results.Json(id);
                }));

            secured.MapPost("/{countryCode}/contracts/{id}/change-password", (string countryCode, string id, JsonObject request) =>
                WithContract(contracts, countryCode, id, c =>
                {
                    if ((string)c["password"] != (string)request["oldPassword"] || string.IsNullOrEmpty((string)request["newPassword"]))
                        return Results.Json(new { error = "The old password is wrong" }, statusCode: StatusCodes.Status403Forbidden);
                    c["password"] = (string)request["newPassword"];
                    return Results.Ok();
                }));

            #endregion

            #region Invoices

            secured.MapGet("/{countryCode}/customers/{customerNumber}/cards/{cardNumber}/invoices", (string countryCode, string customerNumber, string cardNumber) =>
            {
                var customer = customers.FirstOrDefault(c => (string)c["customerNumber"] == customerNumber && (string)c["country"] == countryCode);
                if (customer == null || !customer["cards"].AsArray().Any(card => (string)card == cardNumber))
                    return Results.NotFound(new { error = "Unknown customer or P-card" });
                return Results.Json(customer["invoices"].AsArray().Where(i => (string)i["CardNumber"] == cardNumber).Select(i => i.DeepClone()).ToList());
            });

            #endregion
        }

        /// <summary>
        /// Runs the action on the contract under the lock, or answers 404 when the contract is not in this country.
        /// </summary>
        static IResult WithContract(JsonArray contracts, string countryCode, string id, Func<JsonNode, IResult> action)
        {
            lock (contracts)
            {
                var contract = contracts.FirstOrDefault(c => (string)c["contractNumber"] == id && (string)c["country"] == countryCode);
                return contract == null ? Results.NotFound(new { error = "Unknown contract " + id }) : action(contract);
            }
        }
    }
}
