/*
 * Fetches every text of the application's interface from the back-end API, each key with its text
 * in all languages.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using CyviTec.DataTransferObjects.DTO;
using TalraNix.Communication.Classes;

namespace CyviTec.ServiceAgents.TranslationsNonContent
{
    public class TranslationsNonContentServiceAgent : BaseServiceAgent
    {
        string _url = ServerSettings.Url("https://backend.example/api/");
        public TranslationsNonContentServiceAgent(HttpClient httpClient) : base(httpClient)
        {
        }

        public async Task<IList<TranslationNonContent>> GetTranslationNonContent()
        {
            return await this.ExecuteGetAsync<IList<TranslationNonContent>>(_url + "translations/GetTranslationsNonContent");
        }
    }
}
