/*
 * Fills the display fields of car parks for the lists: the distance from the user in km (as a
 * number, to sort by, and as text) and the list image, which is the car park's map pin
 * ("parkingRed" in Germany and Austria, "_db" for Miritor when the Servipark app pays there,
 * "_pcard" when the P-card is accepted).
 */
using System.Collections.Generic;
using System.Linq;
using CyviTec.Common.Helpers;
using CyviTec.DataTransferObjects.DTO;
using Xamarin.Forms.Maps;

namespace CyviTec.Common.XForms.Helpers
{
    public static class ParkingPropertiesHelper
    {
        public static void AddParkingProperties(List<Parking> parkings, Position userPosition, bool isMiritor)
        {
            foreach (var parking in parkings)
            {
                parking.DistanceParkingAsDouble = DistanceHelper.CalculateDistanceInKm(userPosition.Latitude, userPosition.Longitude, parking.latFieldAsDouble, parking.lonFieldAsDouble);
                parking.DistanceParkingAsString = parking.DistanceParkingAsDouble + " km";
                parking.Image = GetImage(parking, isMiritor);
            }
        }

        private static string GetImage(Parking parking, bool isMiritor)
        {
            var isGermanOrAustrian = parking.countryField != null && (parking.countryField.codeField == "DE" || parking.countryField.codeField == "AT");
            var image = isGermanOrAustrian ? "parkingRed" : "parkingpin";

            if (isMiritor && isGermanOrAustrian && parking.PaymentMethods.Methods.Any(m => m.Code.ToLower() == "servipark app"))
            {
                image += "_db";
            }

            return image + (parking.AcceptPCard ? "_pcard" : "") + ".png";
        }
    }
}
