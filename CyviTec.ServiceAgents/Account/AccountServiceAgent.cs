/*
 * Sends account-related HTTP requests: it posts subscription data to a per-country subscription
 * endpoint, and it fetches and creates accounts, edits favourite car parks and triggers
 * confirmation e-mails on the back-end API. Most methods use the base class helpers with the
 * injected HttpClient. RegisterAccount and RemoveFavoriteParking instead create their own
 * HttpClient inside a delegate passed to a base execute method.
 */
using CyviTec.DataTransferObjects.DTO;
using TalraNix.Communication.Classes;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace CyviTec.ServiceAgents.Account
{
    public class AccountServiceAgent : BaseServiceAgent
    {
        public AccountServiceAgent(HttpClient httpClient) : base(httpClient)
        {
        }

        /// <summary>
        /// The country code is appended directly to the path, so "NL" posts to
        /// .../subscriptions/NL.
        /// </summary>
        public async Task RegisterAccount(SubscriptionData account, string countryCode)
        {
            await this.ExecuteWithoutServiceResultAsync<string>(async () =>
            {
                using (HttpClient client = new HttpClient())
                {
                    string url = ServerSettings.Url("https://subscriptions.example/v1/subscriptions/") + countryCode;
                    // A 15-second timeout applies only to this locally created client.
                    client.Timeout = new TimeSpan(0, 0, 15);
                    HttpContent stringContent = new StringContent(JsonConvert.SerializeObject(account));
                    // StringContent defaults to text/plain, so the JSON media type is set
                    // explicitly.
                    stringContent.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                    // The raw response message goes back to ExecuteWithoutServiceResultAsync, and
                    // its body is not read here.
                    return await client.PostAsync(url, stringContent);
                }
            });
        }

        public async Task<CyviTec.DataTransferObjects.DTO.Account> GetAccount(string accountNumber)
        {
            return await this.ExecuteGetAsync<CyviTec.DataTransferObjects.DTO.Account>(ServerSettings.Url("https://backend.example/api/") + $"accounts/GetAccount/{accountNumber}");
        }

        public async Task AddAccount(CyviTec.DataTransferObjects.DTO.Account account)
        {
            await this.ExecutePostAsync<string>(ServerSettings.Url("https://backend.example/api/") + "accounts/AddAccount/", account);
        }

        public async Task AddFavoriteParking(string accountNumber, int idParking)
        {
            // There is no body, because both values travel in the path: account "A1" with id 7
            // gives accounts/AddFavoriteParking/A1/7.
            await this.ExecutePostAsync<string>(ServerSettings.Url("https://backend.example/api/") + $"accounts/AddFavoriteParking/{accountNumber}/{idParking}", null);
        }

        public async Task RemoveFavoriteParking(string accountNumber, int idParking)
        {
            await this.ExecuteAsync<string>(async () =>
            {
                using (HttpClient client = new HttpClient())
                {
                    string url = ServerSettings.Url("https://backend.example/api/") + $"accounts/RemoveFavoriteParking/{accountNumber}/{idParking}";
                    // The DELETE response body is read as a string and returned to ExecuteAsync,
                    // and its status code is not checked here.
                    return await (await client.DeleteAsync(url)).Content.ReadAsStringAsync();
                }
            });
        }

        public async Task SendConfirmationEmail(string email)
        {
            // The e-mail address is carried in the path, and no body is sent.
            await this.ExecutePostAsync<string>(ServerSettings.Url("https://backend.example/api/") + $"accounts/SendConfirmationEmail/{email}", null);
        }
    }
}
