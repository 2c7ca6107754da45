/*
 * Describes one payment method by id, code, icon URL and name, all strings.
 */
using System;

namespace CyviTec.DataTransferObjects.DTO
{
    public class Method
    {
        public String Id { get; set; }

        public String Code { get; set; }

        public String IconUrl { get; set; }

        public String Name { get; set; }
    }
}
