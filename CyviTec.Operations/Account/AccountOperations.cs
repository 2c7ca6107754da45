/*
 * Exposes account actions as static async methods that each resolve an HttpClient from the
 * application's Unity container, wrap it in a new AccountServiceAgent, await one agent call and
 * dispose the agent when the using block exits. No state is kept between calls, so the methods can
 * run in any order, and each call builds its own agent. Exceptions from the agent reach the caller
 * unchanged, and Dispose still runs because a using block disposes in a finally.
 */
using CyviTec.DataTransferObjects.DTO;
using CyviTec.ServiceAgents.Account;
using TalraNix.Infrastructure.Classes;
using Microsoft.Practices.Unity;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace CyviTec.Operations.Account
{
    public class AccountOperations
    {
        #region RegisterAccount

        public static async Task RegisterAccount(SubscriptionData account, string countryCode)
        {
            // The call is awaited inside the using block so the agent is disposed only after the
            // request completes. Returning the task unawaited would dispose the agent while the
            // request could still be running.
            using (AccountServiceAgent agent = new AccountServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                await agent.RegisterAccount(account, countryCode);
            }
        }

        #endregion

        #region Get

        /// <summary>
        /// Returns whatever account object the agent yields, with no check or mapping here.
        /// </summary>
        public static async Task<DataTransferObjects.DTO.Account> GetAccount(string accountNumber)
        {
            using (AccountServiceAgent agent = new AccountServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                return await agent.GetAccount(accountNumber);
            }
        }

        #endregion

        #region Add

        public static async Task AddAccount(DataTransferObjects.DTO.Account account)
        {
            using (AccountServiceAgent agent = new AccountServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                await agent.AddAccount(account);
            }
        }

        #endregion

        #region AddFavoriteParking

        public static async Task AddFavoriteParking(string accountNumber, int idParking)
        {
            using (AccountServiceAgent agent = new AccountServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                await agent.AddFavoriteParking(accountNumber, idParking);
            }
        }

        #endregion

        #region RemoveFavoriteParking

        public static async Task RemoveFavoriteParking(string accountNumber, int idParking)
        {
            using (AccountServiceAgent agent = new AccountServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                await agent.RemoveFavoriteParking(accountNumber, idParking);
            }
        }

        #endregion

        #region SendConfirmationEmail

        public static async Task SendConfirmationEmail(string email)
        {
            using (AccountServiceAgent agent = new AccountServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                await agent.SendConfirmationEmail(email);
            }
        }

        #endregion
    }
}
