/*
 * Registers a guid and sends custom parameters for it through a NotificationsServicesAgent created
 * per call on a container-resolved HttpClient, returning the agent's boolean results.
 */
using System.Collections.Generic;
using TalraNix.Infrastructure.Classes;
using Microsoft.Practices.Unity;
using System.Net.Http;
using System.Threading.Tasks;
using CyviTec.ServiceAgents.Notifications;

namespace CyviTec.Operations
{
    public class NotificationsOperations
    {

        public static async Task<bool> RegisterGuid(string guid)
        {
            using (NotificationsServicesAgent agent = new NotificationsServicesAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                return await agent.RegisterGuid(guid);
            }
        }

        /// <summary>
        /// The dictionary is handed to the agent as given; this method does not read or check it.
        /// </summary>
        public static async Task<bool> SendCustomParameters(string guid, Dictionary<object, object> parameters)
        {
            using (NotificationsServicesAgent agent = new NotificationsServicesAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                return await agent.SendCustomParameters(guid, parameters);
            }
        }


    }
}
