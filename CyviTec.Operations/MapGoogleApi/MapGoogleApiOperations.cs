/*
 * Queries points of interest and a distance matrix through a MapGoogleApiServiceAgent created per
 * call on a container-resolved HttpClient, disposing the agent after each await.
 */
using CyviTec.DataTransferObjects.DTO;
using CyviTec.ServiceAgents.MapGoogleApi;
using TalraNix.Infrastructure.Classes;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace CyviTec.Operations.MapGoogleApi
{
    public class MapGoogleApiOperations
    {
        public static async Task<List<PointOfInterest>> GetPointOfInterestAsync(string keyword, string location)
        {
            using (MapGoogleApiServiceAgent agent = new MapGoogleApiServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                GooglePlaceApiResult result = await agent.GetPointOfInterest(keyword, location);
                
                // A null result and a null results list both yield a new empty list, so this
                // method never returns null and callers can iterate over its result directly.
                if (result != null && result.results != null)
                {
                    return result.results;
                }
                return new List<PointOfInterest>();               
            }
        }

        public static async Task<GoogleMatrixDistance> GetMatrixDistance(string coords)
        {
            using (MapGoogleApiServiceAgent agent = new MapGoogleApiServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                // coords is passed as one string, and the GoogleMatrixDistance is returned
                // unchanged.
                return await agent.GetMatrixDistance(coords);
            }
        }           
    }
}
