/*
 * Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps), only what
 * TalraNix.Map.Android and a renderer of it call. GoogleMap draws nothing: it keeps the markers
 * added to it and passes a marker tap to its click listener. Its Zoom, Markers and ClickMarker and
 * Marker.Icon are this stand-in's own: the camera's zoom a renderer sets, the markers it shows, a
 * user's tap on a marker, and the icon the marker was given.
 */
using System.Collections.Generic;
using Android.Gms.Maps.Model;
using Android.Graphics;

namespace Android.Gms.Maps
{
    public class GoogleMap : Java.Lang.Object
    {
        public interface IOnMarkerClickListener
        {
            bool OnMarkerClick(Marker marker);
        }

        readonly List<Marker> _markers = new List<Marker>();
        IOnMarkerClickListener _onMarkerClickListener;

        public float Zoom { get; set; }
        public IReadOnlyList<Marker> Markers => _markers;

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, options);
            _markers.Add(marker);
            return marker;
        }

        internal void RemoveMarker(Marker marker)
        {
            _markers.Remove(marker);
        }

        public void SetOnMarkerClickListener(IOnMarkerClickListener listener)
        {
            _onMarkerClickListener = listener;
        }

        /// <summary>
        /// Returns whether the listener consumed the tap.
        /// </summary>
        public bool ClickMarker(Marker marker)
        {
            return _onMarkerClickListener != null && _onMarkerClickListener.OnMarkerClick(marker);
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        /// <summary>
        /// Null for the default marker.
        /// </summary>
        public Bitmap Bitmap { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBitmap(Bitmap image)
        {
            return new BitmapDescriptor(image);
        }

        public static BitmapDescriptor DefaultMarker()
        {
            return new BitmapDescriptor(null);
        }
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public string Title { get; private set; }
        public string Snippet { get; private set; }
        public LatLng Position { get; private set; }
        public BitmapDescriptor Icon { get; private set; }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetSnippet(string snippet)
        {
            Snippet = snippet;
            return this;
        }

        public MarkerOptions SetPosition(LatLng latlng)
        {
            Position = latlng;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            Icon = icon;
            return this;
        }
    }

    public class Marker : Java.Lang.Object
    {
        readonly Maps.GoogleMap _map;

        internal Marker(Maps.GoogleMap map, MarkerOptions options)
        {
            _map = map;
            Title = options.Title;
            Snippet = options.Snippet;
            Position = options.Position;
            Icon = options.Icon;
        }

        public string Title { get; }
        public string Snippet { get; }
        public LatLng Position { get; }
        public BitmapDescriptor Icon { get; }

        public void Remove()
        {
            _map.RemoveMarker(this);
        }
    }
}
