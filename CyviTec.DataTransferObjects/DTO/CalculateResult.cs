/*
 * Plain data holder for a car-park code, an entry and an exit time, a profile name and a language
 * code.
 */
using System;

namespace CyviTec.DataTransferObjects.DTO
{
    public class CalculateResult
    {
        public string CarParkCode { get; set; }
        public DateTime DateIn { get; set; }
        public DateTime DateOut { get; set; }
        public string ProfileName { get; set; }
        public string LanguageCode { get; set; }
    }
}
