/*
 * Fetches the news cards from the back-end API: all news of one language, or the news that fit an
 * app instance's push parameters (Language, Country); the envelope's data is the list.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using CyviTec.DataTransferObjects.DTO;
using TalraNix.Communication.Classes;

namespace CyviTec.ServiceAgents.News
{
    public class NewsServiceAgent : BaseServiceAgent
    {
        string _url = ServerSettings.Url("https://backend.example/api/");
        public NewsServiceAgent(HttpClient httpClient) : base(httpClient)
        {
        }

        public async Task<IList<DataTransferObjects.DTO.News>> GetNews(string languageCode)
        {
            return await this.ExecuteGetAsync<IList<DataTransferObjects.DTO.News>>(_url + $"news/GetNews/{languageCode}");
        }

        /// <summary>
        /// Without parameters the server uses those last sent for the guid.
        /// </summary>
        public async Task<IList<DataTransferObjects.DTO.News>> GetNews(string guid, Dictionary<object, object> parameters)
        {
            return await this.ExecutePostAsync<IList<DataTransferObjects.DTO.News>>(_url + "news/GetNews", new User { Guid = guid, parameters = parameters });
        }
    }
}
