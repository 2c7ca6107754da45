/*
 * Types of car park (Parking.typeField) that a car-park selection screen shows.
 */
namespace CyviTec.Common.XForms.Enumeration
{
    public static class ConstantesParkingType
    {
        public const string PARKING_TYPE_AERIEN = "AERIEN";
    }
}
