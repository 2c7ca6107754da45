/*
 * Fetches the country list for a language code by resolving an HttpClient from the Unity
 * container, passing it to a new CountriesServiceAgent and awaiting GetCountries before the agent
 * is disposed.
 */
using CyviTec.DataTransferObjects.DTO;
using CyviTec.ServiceAgents.Countries;
using TalraNix.Infrastructure.Classes;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace CyviTec.Operations.Countries
{
    public class CountriesOperations
    {
        #region Countries

        public static async Task<IList<Country>> GetCountries(string languageCode)
        {
            using (CountriesServiceAgent agent = new CountriesServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                return await agent.GetCountries(languageCode);
            }
        }

        #endregion
    }
}
