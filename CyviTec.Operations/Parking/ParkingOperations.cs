/*
 * Loads parking lists by language and loads the parking code list, with each call building and
 * disposing its own ParkingServiceAgent on a container-resolved HttpClient.
 */
using CyviTec.DataTransferObjects.DTO;
using CyviTec.ServiceAgents.Parking;
using TalraNix.Infrastructure.Classes;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace CyviTec.Operations.Parking
{
    public class ParkingOperations
    {
        /// <summary>
        /// languageCode is forwarded unchanged.
        /// </summary>
        public static async Task<IList<DataTransferObjects.DTO.Parking>> GetParkings(string languageCode)
        {
            using (ParkingServiceAgent agent = new ParkingServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                return await agent.GetParkings(languageCode);
            }
        }

        /// <summary>
        /// Takes no parameters, unlike GetParkings, and returns the agent's List&lt;ParkingCode&gt;
        /// as is.
        /// </summary>
        public static async Task<List<ParkingCode>> GetParkingCodes()
        {
            using (ParkingServiceAgent agent = new ParkingServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                return await agent.GetParkingCodes();
            }
        }
    }
}
