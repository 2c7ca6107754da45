/*
 * Fetches the car parks from the back-end API, with their translated texts in the given language,
 * and the list of car-park codes.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using CyviTec.DataTransferObjects.DTO;
using TalraNix.Communication.Classes;

namespace CyviTec.ServiceAgents.Parking
{
    public class ParkingServiceAgent : BaseServiceAgent
    {
        string _url = ServerSettings.Url("https://backend.example/api/");
        public ParkingServiceAgent(HttpClient httpClient) : base(httpClient)
        {
        }

        public async Task<IList<DataTransferObjects.DTO.Parking>> GetParkings(string languageCode)
        {
            return await this.ExecuteGetAsync<IList<DataTransferObjects.DTO.Parking>>(_url + $"parkings/GetParkings/{languageCode}");
        }

        public async Task<List<ParkingCode>> GetParkingCodes()
        {
            return await this.ExecuteGetAsync<List<ParkingCode>>(_url + "parkings/GetParkingCodes");
        }
    }
}
