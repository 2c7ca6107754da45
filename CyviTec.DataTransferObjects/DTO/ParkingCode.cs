/*
 * Pairs a parking's id with its code, both as strings.
 */
namespace CyviTec.DataTransferObjects.DTO
{
    public class ParkingCode
    {
        public string Id { get; set; }
        public string Code { get; set; }
    }
}
