/*
 * One cell of a distance matrix, with its distance, duration and status string.
 */
namespace CyviTec.DataTransferObjects.DTO
{
    public class GoogleElement
    {
		/// <remarks/>
		public GoogleDistance distance { get; set; }

		/// <remarks/>
		public GoogleDuration duration { get; set; }

		/// <remarks/>
		public string status { get; set; }
	}
}
