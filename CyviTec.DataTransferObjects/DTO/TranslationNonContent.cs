namespace CyviTec.DataTransferObjects.DTO
{
    /// <summary>
    /// One text of the application's interface: its key and its text in each language.
    /// </summary>
    public class TranslationNonContent
    {
        public string Key { get; set; }
        public Translation Value { get; set; }
    }
}
