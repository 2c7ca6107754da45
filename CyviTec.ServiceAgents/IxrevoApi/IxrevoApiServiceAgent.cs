/*
 * Calls the P-card back-office API, which answers in plain JSON: an OAuth token for a contract
 * (contract number + password) or for the application itself, then, with that token as Bearer,
 * the contract's data per country (contract, customer, cards, drivers, payment info, transactions,
 * loyalties), a business customer's invoices per P-card, and password reset and change. Where the
 * callers show a message for a missing answer, the server's refusal is returned as null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using CyviTec.DataTransferObjects.DTO;
using TalraNix.Communication.Classes;
using TalraNix.Communication.Exceptions;
using TalraNix.Communication.Models;

namespace CyviTec.ServiceAgents.IxrevoApi
{
    public class IxrevoApiServiceAgent : BaseServiceAgent
    {
        string _url = ServerSettings.Url("https://api.pcard.example/pcard/");
        public IxrevoApiServiceAgent(HttpClient httpClient) : base(httpClient)
        {
        }

        /// <summary>
        /// Null when the server refuses the credentials.
        /// </summary>
        public async Task<string> GetToken(string client_id, string grant_type, string scope, string idContract, string password)
        {
            try
            {
                LoginIdentityServiceResult result = await this.ExecuteWithoutServiceResultAsync<LoginIdentityServiceResult>(async () =>
                    await _httpClient.PostAsync(_url + "connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "client_id", client_id }, { "grant_type", grant_type }, { "scope", scope }, { "username", idContract }, { "password", password }
                    })));
                return result.access_token;
            }
            catch (UnexpectedException)
            {
                return null;
            }
        }

        /// <summary>
        /// Null when the P-card is not one of the contract's cards.
        /// </summary>
        public async Task<string> ResetPassword(string account, string pCardNumber, string newPassword, string countryCode, string token)
        {
            try
            {
                return await this.ExecutePostWithoutServiceResultAsync<string>(_url + $"{countryCode}/contracts/{account}/reset-password", new { pCardNumber, newPassword }, token);
            }
            catch (UnexpectedException)
            {
                return null;
            }
        }

        /// <summary>
        /// A wrong old password comes back as UnexpectedException.
        /// </summary>
        public async Task ChangePassword(string account, string oldPassword, string newPassword, string countryCode, string token)
        {
            await this.ExecutePostWithoutServiceResultAsync<string>(_url + $"{countryCode}/contracts/{account}/change-password", new { oldPassword, newPassword }, token);
        }

        /// <summary>
        /// Null when the contract is unknown in this country.
        /// </summary>
        public async Task<Contract> GetContract(string idContract, string countryCode, string token)
        {
            try
            {
                return await this.ExecuteGetWithoutServiceResultAsync<Contract>(_url + $"{countryCode}/contracts/{idContract}", token);
            }
            catch (UnexpectedException)
            {
                return null;
            }
        }

        public async Task<CustomerInfo> GetCustomerInfo(string idContract, string countryCode, string token)
        {
            return await this.ExecuteGetWithoutServiceResultAsync<CustomerInfo>(_url + $"{countryCode}/contracts/{idContract}/customer", token);
        }

        public async Task<List<Card>> GetCards(string idContract, string countryCode, string token)
        {
            return await this.ExecuteGetWithoutServiceResultAsync<List<Card>>(_url + $"{countryCode}/contracts/{idContract}/cards", token);
        }

        public async Task UpdateCustomerInfo(CustomerInfo customer, string idContract, string countryCode, string token)
        {
            await this.ExecutePostWithoutServiceResultAsync<CustomerInfo>(_url + $"{countryCode}/contracts/{idContract}/customer", customer, token);
        }

        public async Task<List<DriverInfo>> GetDriversInfo(string idContract, string countryCode, string token)
        {
            return await this.ExecuteGetWithoutServiceResultAsync<List<DriverInfo>>(_url + $"{countryCode}/contracts/{idContract}/drivers", token);
        }

        public async Task<PaymentTransactionResult> GetPaymentTransactions(string idContract, string countryCode, DateTime startDate, DateTime endDate, string token)
        {
            return await this.ExecuteGetWithoutServiceResultAsync<PaymentTransactionResult>(_url + $"{countryCode}/contracts/{idContract}/payment-transactions?startDate={startDate:s}&endDate={endDate:s}", token);
        }

        public async Task<List<Loyalty>> GetLoyalties(string idContract, string countryCode, string token)
        {
            return await this.ExecuteGetWithoutServiceResultAsync<List<Loyalty>>(_url + $"{countryCode}/contracts/{idContract}/loyalties", token);
        }

        public async Task<PaymentInfo> GetPaymentInfo(string idContract, string countryCode, string token)
        {
            return await this.ExecuteGetWithoutServiceResultAsync<PaymentInfo>(_url + $"{countryCode}/contracts/{idContract}/payment-info", token);
        }

        /// <summary>
        /// Null when the customer is unknown in this country or the P-card is not one of its cards.
        /// </summary>
        public async Task<List<InvoiceItem>> GetInvoices(string customerNumber, string cardNumber, string countryCode, string token)
        {
            try
            {
                return await this.ExecuteGetWithoutServiceResultAsync<List<InvoiceItem>>(_url + $"{countryCode}/customers/{customerNumber}/cards/{cardNumber}/invoices", token);
            }
            catch (UnexpectedException)
            {
                return null;
            }
        }

        /// <summary>
        /// False for a missing, unknown or expired token.
        /// </summary>
        public async Task<bool> TestTokenIsValid(string token)
        {
            if (string.IsNullOrEmpty(token))
                return false;
            try
            {
                await this.ExecuteGetWithoutServiceResultAsync<object>(_url + "connect/userinfo", token);
                return true;
            }
            catch (UnauthorizedException)
            {
                return false;
            }
        }
    }
}
