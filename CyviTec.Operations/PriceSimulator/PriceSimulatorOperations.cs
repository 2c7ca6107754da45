/*
 * Gets a decimal price for a CalculateResult by awaiting a PriceSimulatorServiceAgent built on a
 * container-resolved HttpClient. The agent is disposed after the result arrives, and the value is
 * returned unchanged.
 */
using TalraNix.Infrastructure.Classes;
using Microsoft.Practices.Unity;
using System.Net.Http;
using System.Threading.Tasks;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.ServiceAgents.PriceSimulator;

namespace CyviTec.Operations.PriceSimulator
{
    public class PriceSimulatorOperations
    {
        public static async Task<decimal> GetPriceSimulator(CalculateResult calculateResult)
        {
            using (PriceSimulatorServiceAgent agent = new PriceSimulatorServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                return await agent.GetPriceSimulator(calculateResult);
            }
        }
    }
}
