/*
 * The Android clustering library (TalraNix.Map.Android) on the Android stand-in: the markers and cluster badges
 * ClusterRenderer draws for pins, the item/marker pair it raises, and the marker taps
 * ClusterManagerExtended consumes and raises.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics.Drawables;
using TalraNix.Map.Android;
using TalraNix.Map.Android.Classes;
using TalraNix.Map.Android.Interfaces;
using TalraNix.Map.CustomControls;
using TK.CustomMap;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace CyviTec.Tests.MapAndroid
{
    /// <summary>
    /// Each test gets a fresh map, cluster manager and renderer from the constructor, so markers
    /// and event handlers never carry over between tests.
    /// </summary>
    public class ClusterRendererTests
    {
        readonly TKCustomMapExtended _formsMap = new TKCustomMapExtended(MapSpan.FromCenterAndRadius(new Position(50.85, 4.35), Distance.FromKilometers(2.5))) { ClusterTextColor = Color.FromHex("#014180") };
        readonly GoogleMap _googleMap = new GoogleMap { Zoom = 14 };
        readonly ClusterManagerExtended _clusterManager;
        readonly ClusterRenderer _renderer;

        public ClusterRendererTests()
        {
            var context = new Context();
            _clusterManager = new ClusterManagerExtended(context, _googleMap, _formsMap);
            _renderer = new ClusterRenderer(context, _googleMap, _clusterManager, _formsMap);
            // The renderer's constructor takes the manager, so the manager is created first and
            // the renderer is attached to it only afterwards.
            _clusterManager.Renderer = _renderer;
        }

        ClusterItem Add(double latitude, string title = null)
        {
            // Only latitude varies between items, and every pin has the same subtitle, which the
            // first test expects as the marker snippet.
            var item = new ClusterItem(new TKCustomMapPin { Title = title, Subtitle = "Rue de France 2", Position = new Position(latitude, 4.35) }, BitmapDescriptorFactory.DefaultMarker());
            _clusterManager.AddItem(item);
            return item;
        }

        [Fact]
        public void PinMarkerTakesSubtitlePositionIconAndEmptyTitleForNone()
        {
            var item = Add(50.85);
            // Every test calls Cluster before it looks at the map's markers.
            _clusterManager.Cluster();
            var marker = Assert.Single(_googleMap.Markers);
            // The pin's null title is expected to appear on the marker as an empty string.
            Assert.Equal(("", "Rue de France 2", item.Position, item.Icon), (marker.Title, marker.Snippet, marker.Position, marker.Icon));
        }

        [Fact]
        public void ClusterBadgeShowsBucketTextInClusterTextColorOverClusterDrawable()
        {
            for (int i = 0; i < 23; i++)
            {
                // Each item is 0.0001 degrees of latitude from the previous one, so all 23 are
                // expected to collapse into one cluster marker.
                Add(50.85 + i * 0.0001);
            }
            _clusterManager.Cluster();
            var badge = Assert.Single(_googleMap.Markers).Icon.Bitmap;
            // With 23 items the badge reads "20+", not "23", so the count is shown as a bucket.
            Assert.Equal(("20+", _formsMap.ClusterTextColor.ToAndroid()), (badge.Text, badge.TextColor));
            // The cluster drawable is expected at layer index 1 of the badge background.
            Assert.Equal(Resource.Drawable.cluster, ((LayerDrawable)badge.Background).GetDrawable(1).ResourceId);
        }

        [Fact]
        public void ClusterItemRenderedSendsItemWithItsMarker()
        {
            var item = Add(50.85, "P1");
            object sender = null;
            // This starts as a non-null value, so the null check below proves the handler really
            // received null.
            EventArgs args = EventArgs.Empty;
            _renderer.ClusterItemRendered += (s, e) => { sender = s; args = e; };
            _clusterManager.Cluster();
            // The item and its marker arrive as a pair in the sender.
            Assert.Equal(new KeyValuePair<IClusterItemExtended, Marker>(item, Assert.Single(_googleMap.Markers)), sender);
            Assert.Null(args);
        }

        [Fact]
        public void MarkerTapIsConsumedAndRaisedWithTheMarker()
        {
            Add(50.85, "P1");
            _clusterManager.Cluster();
            object sender = null;
            _clusterManager.MarkerClicked += (s, e) => sender = s;
            _googleMap.SetOnMarkerClickListener(_clusterManager);
            // A true return means the manager consumed the tap.
            Assert.True(_googleMap.ClickMarker(_googleMap.Markers[0]));
            Assert.Same(_googleMap.Markers[0], sender);
        }
    }
}
