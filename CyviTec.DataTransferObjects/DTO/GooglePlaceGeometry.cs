/*
 * Wraps the location coordinates inside a place result's geometry.
 */
namespace CyviTec.DataTransferObjects.DTO
{
	public class GooglePlaceGeometry
	{
        public GooglePlaceLocation location { get; set; }
	}
}
