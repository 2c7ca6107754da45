/*
 * Holds an image's name and its raw content as a byte array.
 */
namespace CyviTec.DataTransferObjects.DTO
{
    /// <summary>
    /// Classe FeedBackImage
    /// </summary>
    public class FeedBackImage
    {
        public string Name { get; set; }

        public byte[] Bytes { get; set; }
    }
}
