/*
 * Wraps a map pin as a clustering item, copying its position into a Google LatLng and holding the
 * marker icon chosen by the caller.
 */
using System;
using Android.Gms.Maps.Model;
using TalraNix.Map.Android.Interfaces;
using TK.CustomMap;

namespace TalraNix.Map.Android.Classes
{
    public class ClusterItem : Java.Lang.Object, IClusterItemExtended
    {
        public TKCustomMapPin TKCustomMapPin { get; set; }
        public BitmapDescriptor Icon { get; set; }
        public LatLng Position { get; set; }
        /// <summary>
        /// Title and snippet stay empty here; the renderer reads them from TKCustomMapPin instead.
        /// </summary>
        public string Snippet => "";
        public string Title => "";

        public ClusterItem(TKCustomMapPin tKCustomMapPin, BitmapDescriptor icon)
        {
            TKCustomMapPin = tKCustomMapPin;
            Position = new LatLng(tKCustomMapPin.Position.Latitude, tKCustomMapPin.Position.Longitude);
            Icon = icon;
        }
        public ClusterItem(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {

        }
    }

}
