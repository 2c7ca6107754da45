/*
 * Calls the Google Maps web services, which answer in plain JSON: Places nearby search (places
 * matching a keyword, nearest to "lat,lng" first) and Distance Matrix (walking distance and time).
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using CyviTec.DataTransferObjects.DTO;
using TalraNix.Communication.Classes;

namespace CyviTec.ServiceAgents.MapGoogleApi
{
    public class MapGoogleApiServiceAgent : BaseServiceAgent
    {
        string _url = ServerSettings.Url("https://maps.googleapis.example/maps/api/");
        string _key = "YOUR_GOOGLE_API_KEY";
        public MapGoogleApiServiceAgent(HttpClient httpClient) : base(httpClient)
        {
        }

        public async Task<GooglePlaceApiResult> GetPointOfInterest(string keyword, string location)
        {
            return await this.ExecuteGetWithoutServiceResultAsync<GooglePlaceApiResult>(_url + $"place/nearbysearch/json?location={location}&rankby=distance&keyword={Uri.EscapeDataString(keyword)}&key={_key}");
        }

        /// <summary>
        /// coords is the query part "origins=lat,lng&amp;destinations=lat,lng".
        /// </summary>
        public async Task<GoogleMatrixDistance> GetMatrixDistance(string coords)
        {
            return await this.ExecuteGetWithoutServiceResultAsync<GoogleMatrixDistance>(_url + $"distancematrix/json?{coords}&mode=walking&key={_key}");
        }
    }
}
