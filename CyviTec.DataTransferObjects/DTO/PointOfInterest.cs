/*
 * A place result extending SearchResult; both formatted_address and vicinity write through to the
 * inherited Address.
 */
namespace CyviTec.DataTransferObjects.DTO
{
	public class PointOfInterest : SearchResult
    {
        private string _formattedAddress;
        

        public string formatted_address
        {
            get { return _formattedAddress; }
            set { _formattedAddress = value; this.Address = value; }
        }

        private string _vicinity;
        public string vicinity
        {
            get { return _vicinity; }
            // Shares Address with formatted_address, so whichever of the two setters runs last
            // decides Address.
            set { _vicinity = value; this.Address = value; }
        }

        public GooglePlaceGeometry geometry { get; set; }

        public string[] types { get; set; }
	}
}
