/*
 * Bundles a feedback text, sender email, an attached FeedBackImage and an ISO code.
 */
namespace CyviTec.DataTransferObjects.DTO
{
    /// <summary>
    /// Classe FeedBack
    /// </summary>
    public class FeedBack
    {
        public string Text { get; set; }

        public string Email { get; set; }

        public FeedBackImage Image { get; set; }

        public string Iso { get; set; }
    }
}
