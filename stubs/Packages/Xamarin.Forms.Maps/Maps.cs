/*
 * Stand-in for the Xamarin.Forms.Maps package, which no registry serves: only the members the map
 * module (CyviTec.Map), TalraNix.Map.CustomControls and the price simulator and saved location view
 * models use. Positions, distances and spans are plain values; Map is a view that keeps the region
 * it shows and draws nothing.
 */
namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public static bool operator ==(Position left, Position right) => left.Latitude == right.Latitude && left.Longitude == right.Longitude;
        public static bool operator !=(Position left, Position right) => !(left == right);
        public override bool Equals(object obj) => obj is Position other && this == other;
        public override int GetHashCode() => (Latitude, Longitude).GetHashCode();
    }

    public struct Distance
    {
        Distance(double kilometers)
        {
            Kilometers = kilometers;
        }

        public double Kilometers { get; }

        public static Distance FromKilometers(double kilometers) => new Distance(kilometers);
    }

    public sealed class MapSpan
    {
        MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }
        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public enum MapType
    {
        Street
    }

    public class Map : View
    {
        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);
        public bool IsShowingUser
        {
            get { return (bool)GetValue(IsShowingUserProperty); }
            set { SetValue(IsShowingUserProperty, value); }
        }

        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);
        public MapType MapType
        {
            get { return (MapType)GetValue(MapTypeProperty); }
            set { SetValue(MapTypeProperty, value); }
        }

        /// <summary>
        /// The region the map shows now: the one it was created with, then the last one moved to.
        /// </summary>
        public MapSpan VisibleRegion { get; private set; }

        public Map(MapSpan region)
        {
            VisibleRegion = region;
        }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
        }
    }
}
