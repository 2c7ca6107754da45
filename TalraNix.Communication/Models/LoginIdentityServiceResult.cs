/*
 * Holds two token strings; the property names serve directly as JSON key names.
 */
namespace TalraNix.Communication.Models
{
    public class LoginIdentityServiceResult
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
    }
}
