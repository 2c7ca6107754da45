/*
 * Keeps the data of the last app link the app was opened with (country, P-card number) until the
 * shell uses it.
 */
using CyviTec.DataTransferObjects.DTO;

namespace CyviTec.Common.XForms.Helpers
{
    public static class ContextHelper
    {
        public static DeepLink DeepLinkData { get; set; }
    }
}
