/*
 * Registers an app instance (its guid) for push notifications on the back-end API and sends the
 * custom parameters (Language, Country, OS, AcceptNotifications) that target its notifications.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using CyviTec.DataTransferObjects.DTO;
using TalraNix.Communication.Classes;

namespace CyviTec.ServiceAgents.Notifications
{
    public class NotificationsServicesAgent : BaseServiceAgent
    {
        string _url = ServerSettings.Url("https://backend.example/api/");
        public NotificationsServicesAgent(HttpClient httpClient) : base(httpClient)
        {
        }

        public async Task<bool> RegisterGuid(string guid)
        {
            return await this.ExecutePostAsync<bool>(_url + $"notifications/RegisterGuid/{guid}", null);
        }

        /// <summary>
        /// The parameters are merged into those already held for the guid; false for a guid never registered.
        /// </summary>
        public async Task<bool> SendCustomParameters(string guid, Dictionary<object, object> parameters)
        {
            return await this.ExecutePostAsync<bool>(_url + "notifications/SendCustomParameters", new User { Guid = guid, parameters = parameters });
        }
    }
}
