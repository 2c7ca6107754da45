/*
 * Wraps each IxrevoApiServiceAgent call in a static async method: resolve an HttpClient from the
 * Unity container, build a fresh agent, await the call, then dispose the agent. Tokens are only
 * passed through, and nothing here obtains, caches or checks them, so the caller supplies a token
 * string on every request. Most data methods share the same idContract, countryCode and token
 * parameters, while GetInvoices is keyed by customer and card number instead. Only
 * GetPaymentTransactions reshapes its result; the rest return the agent's value as is.
 */
using CyviTec.DataTransferObjects.DTO;
using CyviTec.ServiceAgents.IxrevoApi;
using TalraNix.Infrastructure.Classes;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace CyviTec.Operations.IxrevoApi
{
    public class IxrevoApiOperations
    {

        #region Token

        /// <summary>
        /// idContract and password default to null and are forwarded unchanged, so a caller that
        /// omits them sends nulls to the agent rather than having them filled in here.
        /// </summary>
        public static async Task<string> GetToken(string client_id, string grant_type, string scope, string idContract = null,
                                                  string password = null)
        {
            using (IxrevoApiServiceAgent agent = new IxrevoApiServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                // Awaiting before the using block ends keeps the agent alive until the token
                // request finishes; every method below follows the same pattern.
                return await agent.GetToken(client_id, grant_type, scope, idContract, password);
            }
        }

        #endregion

        #region Token 24H

        #region ResetPassword
        /// <summary>
        /// Returns the agent's string result for the reset, unlike ChangePassword, which completes
        /// with no value.
        /// </summary>
        public static async Task<string> ResetPassword(string account, string pCardNumber, string newPassword, string countryCode, string token)
        {
            using (IxrevoApiServiceAgent agent = new IxrevoApiServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                return await agent.ResetPassword(account, pCardNumber, newPassword, countryCode, token);
            }
        }
        #endregion

        #region ChangePassword
        /// <summary>
        /// Completes with no value, so any failure can reach the caller only as an exception from
        /// the agent, which propagates after the agent is disposed.
        /// </summary>
        public static async Task ChangePassword(string account, string oldPassword, string newPassword, string countryCode, string token)
        {
            using (IxrevoApiServiceAgent agent = new IxrevoApiServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                await agent.ChangePassword(account, oldPassword, newPassword, countryCode, token);
            }
        }
        #endregion
        #region GetContract

        public static async Task<Contract> GetContract(string idContract, string countryCode, string token)
        {
            using (IxrevoApiServiceAgent agent = new IxrevoApiServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                return await agent.GetContract(idContract, countryCode, token);
            }
        }

        #endregion

        #region CustomerInfo

        public static async Task<CustomerInfo> GetCustomerInfo(string idContract, string countryCode, string token)
        {
            using (IxrevoApiServiceAgent agent = new IxrevoApiServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                return await agent.GetCustomerInfo(idContract, countryCode, token);
            }
        }

        #endregion

        #region Cards

        public static async Task<List<Card>> GetCards(string idContract, string countryCode, string token)
        {
            using (IxrevoApiServiceAgent agent = new IxrevoApiServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                return await agent.GetCards(idContract, countryCode, token);
            }
        }

        #endregion

        #region UpdateCustomerInfo

        /// <summary>
        /// Sends the whole CustomerInfo object with the contract id, country code and token.
        /// Nothing is returned, so reading the stored data back needs a separate GetCustomerInfo
        /// call.
        /// </summary>
        public static async Task UpdateCustomerInfo(CustomerInfo customer, string idContract, string countryCode, string token)
        {
            using (IxrevoApiServiceAgent agent = new IxrevoApiServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                await agent.UpdateCustomerInfo(customer, idContract, countryCode, token);
            }
        }

        #endregion

        #region DriversInfo

        public static async Task<List<DriverInfo>> GetDriversInfo(string idContract, string countryCode, string token)
        {
            using (IxrevoApiServiceAgent agent = new IxrevoApiServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                return await agent.GetDriversInfo(idContract, countryCode, token);
            }
        }

        #endregion

        #region PaymentTransactions

        /// <summary>
        /// startDate and endDate are forwarded without any check of their order or range.
        /// </summary>
        public static async Task<List<PaymentTransaction>> GetPaymentTransactions(string idContract, string countryCode,
                                                                                  DateTime startDate, DateTime endDate,
                                                                                  string token)
        {
            using (IxrevoApiServiceAgent agent = new IxrevoApiServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                PaymentTransactionResult result = await agent.GetPaymentTransactions(idContract, countryCode, startDate,
                                                                                     endDate, token);
                // The agent returns a PaymentTransactionResult wrapper, and only its
                // paymentTransactions list is handed back, so callers receive the list rather than
                // the wrapper.
                return result.paymentTransactions;
            }
        }

        #endregion

        #region Loyalties

        public static async Task<List<Loyalty>> GetLoyalties(string idContract, string countryCode, string token)
        {
            using (IxrevoApiServiceAgent agent = new IxrevoApiServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                return await agent.GetLoyalties(idContract, countryCode, token);
            }
        }

        #endregion
        #region PaymentInfo

        public static async Task<PaymentInfo> GetPaymentInfo(string idContract, string countryCode, string token)
        {
            using (IxrevoApiServiceAgent agent = new IxrevoApiServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                return await agent.GetPaymentInfo(idContract, countryCode, token);
            }
        }

        #endregion

        #region Invoices

        /// <summary>
        /// Keyed by customerNumber and cardNumber rather than idContract. All four arguments are
        /// strings, so their order must match the agent's parameters; a swap would still compile.
        /// </summary>
        public static async Task<List<InvoiceItem>> GetInvoices(string customerNumber, string cardNumber, string countryCode, string token)
        {
            using (IxrevoApiServiceAgent agent = new IxrevoApiServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                return await agent.GetInvoices(customerNumber,cardNumber,countryCode, token);
            }
        }

        #endregion

        #region TestTokenIsValid

        /// <summary>
        /// Returns the agent's boolean verdict on the token. No other method here calls it, so
        /// checking a token before a request is left to the caller.
        /// </summary>
        public static async Task<bool> TestTokenIsValid(string token)
        {
            using (IxrevoApiServiceAgent agent = new IxrevoApiServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                return await agent.TestTokenIsValid(token);
            }
        }
        #endregion
        #endregion
    }
}
