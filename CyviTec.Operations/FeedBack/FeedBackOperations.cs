/*
 * Sends one feedback object through a FeedBackServiceAgent built on a container-resolved
 * HttpClient and returns the agent's boolean result unchanged. The agent is disposed after the
 * await finishes.
 */
using CyviTec.DataTransferObjects.DTO;
using CyviTec.ServiceAgents.FeedBack;
using TalraNix.Infrastructure.Classes;
using Microsoft.Practices.Unity;
using System.Net.Http;
using System.Threading.Tasks;

namespace CyviTec.Operations.FeedBack
{
    public class FeedBackOperations
    {
        public static async Task<bool> SendFeedback(DataTransferObjects.DTO.FeedBack feedback)
        {
            using (FeedBackServiceAgent agent = new FeedBackServiceAgent(TalraNixApplication.Container.Resolve<HttpClient>()))
            {
                return await agent.SendFeedback(feedback);
            }
        }
    }
}
