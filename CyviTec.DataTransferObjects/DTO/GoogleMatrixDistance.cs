/*
 * Root of a distance matrix response: origin and destination address lists, overall status, and
 * rows whose elements hold each distance and duration.
 */
using System.Collections.Generic;

namespace CyviTec.DataTransferObjects.DTO
{
    public class GoogleMatrixDistance
    {
        /// <remarks/>
        public List<string> destination_addresses { get; set; }

        /// <remarks/>
        public List<string> origin_addresses { get; set; }

        /// <remarks/>
        public List<GoogleRow> rows { get; set; }

        /// <remarks/>
        public string status { get; set; }    
    }
}
