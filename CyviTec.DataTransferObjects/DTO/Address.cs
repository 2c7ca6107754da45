/*
 * Holds a latitude and longitude both as text and as doubles; nothing here converts one form into
 * the other.
 */
using System;

namespace CyviTec.DataTransferObjects.DTO
{
   public class Address
    {
        public String latField { get; set; }

        public String lonField { get; set; }

        public double latFieldAsDouble { get; set; }

        public double lonFieldAsDouble { get; set; }
    }
}
