/*
 * A news item with an id, two URLs and a ratio.
 */
using Newtonsoft.Json;

namespace CyviTec.DataTransferObjects.DTO
{
    public class News
    {
        public int Id { get; set; }
        public string Url { get; set; }
        public string WebUrl { get; set; }
        public double Ratio { get; set; }

        /// <summary>
        /// Skipped by JSON, so Height is 0 after deserialization until set locally.
        /// </summary>
        [JsonIgnore]
        public double Height { get; set; }
    }
}
