/*
 * Retrieves the list of non-content translations, with no parameters to filter it, through a
 * TranslationsNonContentServiceAgent created on a container-resolved HttpClient and disposed once
 * the awaited call returns its list.
 */
using CyviTec.DataTransferObjects.DTO;
using CyviTec.ServiceAgents.TranslationsNonContent;
using TalraNix.Infrastructure.Classes;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace CyviTec.Operations.TranslationsNonContent
{
    public class TranslationsNonContentOperations
    {
        #region Dictionary Operations

        public static async Task<IList<TranslationNonContent>> GetTranslationsNonContent()
        {
            using (TranslationsNonContentServiceAgent agent = new TranslationsNonContentServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                return await agent.GetTranslationNonContent();
            }
        }
        #endregion

    }
}
