namespace CyviTec.DataTransferObjects.DTO
{
    /// <remarks/>
    public class Availability
    {
        /// <remarks/>
        public string statusField { get; set; }  
    }
}
