/*
 * Fetches news either by language code or by a guid plus parameters kept in the shell view model.
 * Each call goes through a new NewsServiceAgent on a container-resolved HttpClient.
 */
using CyviTec.DataTransferObjects.DTO;
using CyviTec.ServiceAgents.News;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace CyviTec.Operations.News
{
    public class NewsOperations
    {
        public static async Task<IList<DataTransferObjects.DTO.News>> GetNews(string languageCode)
        {
            using (NewsServiceAgent agent = new NewsServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                return await agent.GetNews(languageCode);
            }
        }

        public static async Task<IList<DataTransferObjects.DTO.News>> GetNews(string guid, IShellViewModel shellViewModel)
        {
            // The as cast yields null when the NewsParametersKey property is missing or is not a
            // Dictionary<object, object>, and that null is forwarded to the agent as is.
            var parameters = shellViewModel.GetApplicationProperty("NewsParametersKey") as Dictionary<object, object>;
            using (NewsServiceAgent agent = new NewsServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                 return await agent.GetNews(guid, parameters);
            }
        }
    }
}
