/*
 * One row of a distance matrix, holding its list of elements.
 */
using System.Collections.Generic;

namespace CyviTec.DataTransferObjects.DTO
{
    public class GoogleRow
    {
        /// <remarks/>
		public List<GoogleElement> elements { get; set; }
	}
}
