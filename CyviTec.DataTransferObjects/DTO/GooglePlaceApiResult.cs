/*
 * Root of a places search response: a status, an error message, and results deserialized as
 * PointOfInterest objects.
 */
using System.Collections.Generic;

namespace CyviTec.DataTransferObjects.DTO
{
	public class GooglePlaceApiResult
    {
        /// <remarks/>
		public string error_message { get; set; }

        /// <remarks/>
		public string status { get; set; }

        /// <remarks/>
		public List<PointOfInterest> results { get; set; }
    }
}
