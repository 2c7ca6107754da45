/*
 * Clustering manager that sends every marker tap to the MarkerClicked event in place of the
 * library's own handling. It keeps the Google map, and only the three-argument constructor that
 * takes a TKCustomMap also keeps the Forms map.
 */
using System;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Com.Google.Maps.Android;
using Com.Google.Maps.Android.Clustering;
using TK.CustomMap;
using static Android.Gms.Maps.GoogleMap;

namespace TalraNix.Map.Android.Classes
{
    public class ClusterManagerExtended : ClusterManager
    {
        TKCustomMap _formsMap;
        GoogleMap _googleMap;
        public event EventHandler MarkerClicked;

        public ClusterManagerExtended(Context p0, GoogleMap p1) : base(p0, p1) {
            _googleMap = p1;
        }

        public ClusterManagerExtended(Context p0, GoogleMap p1, TK.CustomMap.TKCustomMap formsMap) : base(p0, p1)
        {
            _formsMap = formsMap;
            _googleMap = p1;
        }

        public ClusterManagerExtended(Context p0, GoogleMap p1, MarkerManager p2) : base(p0, p1, p2)
        {
            _googleMap = p1;
        }

        protected ClusterManagerExtended(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            
        }

        public override bool OnMarkerClick(Marker p0)
        {
            // The tapped Marker is passed as the sender and the event args are null.
            MarkerClicked?.Invoke(p0, null);
            // Returning true marks the tap as consumed, so the map does not apply its default
            // centering and info window.
            return true;
        }
    }
}
