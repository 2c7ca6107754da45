/*
 * Records where a car is left: the chosen Parking plus level, pictogram and spot, all as strings.
 */
namespace CyviTec.DataTransferObjects.DTO
{
   public class CarLocation
    {
        public Parking SelectedParking { get; set; }

        public string NumLevel { get; set; }

        public string Pictogram { get; set; }

        public string NumSpot { get; set; } 
    }
}
