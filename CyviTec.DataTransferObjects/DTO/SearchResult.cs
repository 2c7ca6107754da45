/*
 * One search hit for display: a name, an address, a distance already formatted as text, and an
 * image; its auto-properties raise no change notifications.
 */
using TalraNix.Infrastructure.Classes;

namespace CyviTec.DataTransferObjects.DTO
{
    public class SearchResult : NotifyPropertyChangedViewModel
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string DistanceAsString { get; set; }
        public string Image { get; set; }
    }
}
