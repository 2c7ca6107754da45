/*
 * Posts a user's feedback (text, e-mail, optional picture, country) to the back-end API, which
 * answers in the ServiceResult envelope whether it was received.
 */
using System.Net.Http;
using System.Threading.Tasks;
using TalraNix.Communication.Classes;

namespace CyviTec.ServiceAgents.FeedBack
{
    public class FeedBackServiceAgent : BaseServiceAgent
    {
        string _url = ServerSettings.Url("https://backend.example/api/");
        public FeedBackServiceAgent(HttpClient httpClient) : base(httpClient)
        {
        }

        public async Task<bool> SendFeedback(DataTransferObjects.DTO.FeedBack feedback)
        {
            return await this.ExecutePostAsync<bool>(_url + "feedback/SendFeedback", feedback);
        }
    }
}
