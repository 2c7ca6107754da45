/*
 * Great-circle (haversine) distance between two points given in degrees, in kilometres rounded to
 * two decimals.
 */
using System;

namespace CyviTec.Common.Helpers
{
    public static class DistanceHelper
    {
        /// <summary>
        /// The result is this radius times the central angle in radians, so the radius fixes the
        /// unit as kilometres.
        /// </summary>
        private const double EarthRadiusInKm = 6371;

        public static double CalculateDistanceInKm(double lat1, double lon1, double lat2, double lon2)
        {
            double dLat = ToRadians(lat2 - lat1);
            double dLon = ToRadians(lon2 - lon1);
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                       + Math.Cos(ToRadians(lat1)) * Math.Cos(ToRadians(lat2)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            // 2·atan2(√a, √(1−a)) is the central angle. For example, two points one degree of
            // latitude apart on the same meridian give 6371 × π/180 ≈ 111.19 km after rounding to
            // two decimals.
            return Math.Round(EarthRadiusInKm * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a)), 2);
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
