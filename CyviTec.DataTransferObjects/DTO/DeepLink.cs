/*
 * Carries two strings, a PCardNumber and a Country value.
 */
namespace CyviTec.DataTransferObjects.DTO
{
   public class DeepLink
    {
        public string PCardNumber { get; set; }
        public string Country { get; set; }
    }
}
