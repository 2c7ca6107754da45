/*
 * Holds one text in ten language-specific fields plus TextToDisplay; no code here picks which
 * language fills TextToDisplay, so it keeps whatever value it is given.
 */
namespace CyviTec.DataTransferObjects.DTO
{
    public class Translation
    {
        public string TextToDisplay { get; set; }
        public string TextEN { get; set; }
        public string TextFR { get; set; }
        public string TextNL { get; set; }
        public string TextNLNL { get; set; }
        public string TextDE { get; set; }
        public string TextIT { get; set; }
        public string TextES { get; set; }
        public string TextRO { get; set; }
        public string TextPL { get; set; }
        public string TextLT { get; set; }
    }
}
