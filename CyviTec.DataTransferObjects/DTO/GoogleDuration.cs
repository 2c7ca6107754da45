/*
 * One duration entry of a distance matrix: display text and integer value.
 */
namespace CyviTec.DataTransferObjects.DTO
{
    public class GoogleDuration
    {
        /// <remarks/>
        public string text { get; set; }

        /// <remarks/>
        public int value { get; set; }
    }
}
