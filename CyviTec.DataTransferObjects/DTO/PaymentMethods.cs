/*
 * Groups a list of Method entries under an Id, with an IsServipark flag.
 */
using System;
using System.Collections.Generic;

namespace CyviTec.DataTransferObjects.DTO
{
    public class PaymentMethods
    {
        public String Id { get; set; }

        public Boolean IsServipark { get; set; }

        public List<Method> Methods { get; set; }
    }
}
