/*
 * One distance entry of a distance matrix: display text and integer value.
 */
namespace CyviTec.DataTransferObjects.DTO
{ 
    public class GoogleDistance
    {
        /// <remarks/>
        public string  text { get; set; }

        /// <remarks/>
        public int value { get; set; }
    }
}
