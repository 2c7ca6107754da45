/*
 * A plain holder for a name, a URL and a state string.
 */
namespace TalraNix.Communication.Models
{
    public class ExternalLoginModel
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public string State { get; set; }
    }
}
