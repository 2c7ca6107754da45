/*
 * Asks the back-end API for the price of a stay in a car park (code, arrival, departure, profile);
 * the answer is the price in euros, or -1 when the car park has no tariff.
 */
using System.Net.Http;
using System.Threading.Tasks;
using CyviTec.DataTransferObjects.DTO;
using TalraNix.Communication.Classes;

namespace CyviTec.ServiceAgents.PriceSimulator
{
    public class PriceSimulatorServiceAgent : BaseServiceAgent
    {
        string _url = ServerSettings.Url("https://backend.example/api/");
        public PriceSimulatorServiceAgent(HttpClient httpClient) : base(httpClient)
        {
        }

        public async Task<decimal> GetPriceSimulator(CalculateResult calculateResult)
        {
            return await this.ExecutePostAsync<decimal>(_url + "pricesimulator/GetPriceSimulator", calculateResult);
        }
    }
}
