/*
 * Builds a new Position with the given latitude and longitude.
 */
using Xamarin.Forms.Maps;

namespace CyviTec.Map
{
    public static class PositionMapper
    {
        public static Position Map(Position position)
        {
            return new Position(position.Latitude, position.Longitude);
        }
    }
}
