/*
 * Stand-in for the Google Maps Android utility library binding (maps-utils), only what
 * TalraNix.Map.Android and a renderer of it call. ClusterManager groups its items as the library's
 * default (distance-based) algorithm does: at the map's zoom, each item not yet taken opens a
 * cluster of the free items within a square 100 pixels of a 256-pixel world wide around it; it
 * clusters at once, where the library works in the background. DefaultClusterRenderer removes the
 * markers it drew before, draws a cluster of more than four items as one marker and the items of a
 * smaller cluster one by one, calls the hooks around each marker and buckets cluster sizes as the
 * library does; its own default badge is not drawn. IconGenerator writes the text into the content
 * view's amu_text view and keeps it, with the view's colours and measured size, in the Bitmap.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Com.Google.Maps.Android.Clustering;
using Com.Google.Maps.Android.Clustering.View;

namespace Com.Google.Maps.Android
{
    public class MarkerManager : Java.Lang.Object
    {
    }
}

namespace Com.Google.Maps.Android.Clustering
{
    public interface IClusterItem
    {
        LatLng Position { get; }
        string Title { get; }
        string Snippet { get; }
    }

    public interface ICluster
    {
        LatLng Position { get; }
        int Size { get; }
    }

    internal class StaticCluster : ICluster
    {
        public StaticCluster(LatLng position)
        {
            Position = position;
        }

        public LatLng Position { get; }
        public int Size => Items.Count;
        public List<Java.Lang.Object> Items { get; } = new List<Java.Lang.Object>();
    }

    public class ClusterManager : Java.Lang.Object, GoogleMap.IOnMarkerClickListener
    {
        const double MaxDistanceAtZoom = 100;
        readonly GoogleMap _map;
        readonly List<Java.Lang.Object> _items = new List<Java.Lang.Object>();

        public ClusterManager(Context context, GoogleMap map)
        {
            _map = map;
            Renderer = new DefaultClusterRenderer(context, map, this);
        }

        /// <summary>
        /// The map itself keeps the markers, so the marker manager is not needed.
        /// </summary>
        public ClusterManager(Context context, GoogleMap map, MarkerManager markerManager) : this(context, map)
        {
        }

        public ClusterManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public DefaultClusterRenderer Renderer { get; set; }

        /// <summary>
        /// The item is an IClusterItem.
        /// </summary>
        public void AddItem(Java.Lang.Object item)
        {
            _items.Add(item);
        }

        public void Cluster()
        {
            double span = MaxDistanceAtZoom / 256 / Math.Pow(2, _map.Zoom);
            var clusters = new List<StaticCluster>();
            var taken = new HashSet<Java.Lang.Object>();
            foreach (var item in _items)
            {
                if (taken.Contains(item))
                {
                    continue;
                }
                var cluster = new StaticCluster(((IClusterItem)item).Position);
                var center = Project(cluster.Position);
                foreach (var other in _items)
                {
                    var point = Project(((IClusterItem)other).Position);
                    if (!taken.Contains(other) && Math.Abs(point.X - center.X) <= span / 2 && Math.Abs(point.Y - center.Y) <= span / 2)
                    {
                        taken.Add(other);
                        cluster.Items.Add(other);
                    }
                }
                clusters.Add(cluster);
            }
            Renderer.OnClustersChanged(clusters);
        }

        /// <summary>
        /// Spherical Mercator: the world as a unit square.
        /// </summary>
        static (double X, double Y) Project(LatLng position)
        {
            double sin = Math.Sin(position.Latitude * Math.PI / 180);
            return (position.Longitude / 360 + 0.5, 0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI));
        }

        /// <summary>
        /// No cluster or item click listener is set here, so the tap is not consumed.
        /// </summary>
        public virtual bool OnMarkerClick(Marker marker)
        {
            return false;
        }
    }
}

namespace Com.Google.Maps.Android.Clustering.View
{
    public class DefaultClusterRenderer : Java.Lang.Object
    {
        static readonly int[] Buckets = { 10, 20, 50, 100, 200, 500, 1000 };
        const int MinClusterSize = 4;
        readonly GoogleMap _map;
        readonly List<Marker> _markers = new List<Marker>();

        public DefaultClusterRenderer(Context context, GoogleMap map, ClusterManager clusterManager)
        {
            _map = map;
        }

        public DefaultClusterRenderer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected virtual void OnBeforeClusterItemRendered(Java.Lang.Object item, MarkerOptions markerOptions)
        {
        }

        protected virtual void OnClusterItemRendered(Java.Lang.Object clusterItem, Marker marker)
        {
        }

        protected virtual void OnBeforeClusterRendered(ICluster cluster, MarkerOptions markerOptions)
        {
        }

        protected virtual void OnClusterRendered(ICluster cluster, Marker marker)
        {
        }

        /// <summary>
        /// Sizes up to the first bucket stay as they are; larger ones go down to a bucket.
        /// </summary>
        protected virtual int GetBucket(ICluster cluster)
        {
            int size = cluster.Size;
            if (size <= Buckets[0])
            {
                return size;
            }
            for (int i = 0; i < Buckets.Length - 1; i++)
            {
                if (size < Buckets[i + 1])
                {
                    return Buckets[i];
                }
            }
            return Buckets[Buckets.Length - 1];
        }

        protected virtual string GetClusterText(int bucket)
        {
            return bucket < Buckets[0] ? bucket.ToString() : bucket + "+";
        }

        internal void OnClustersChanged(List<StaticCluster> clusters)
        {
            _markers.ForEach(m => m.Remove());
            _markers.Clear();
            foreach (var cluster in clusters)
            {
                if (cluster.Size > MinClusterSize)
                {
                    var options = new MarkerOptions().SetPosition(cluster.Position);
                    OnBeforeClusterRendered(cluster, options);
                    var marker = _map.AddMarker(options);
                    _markers.Add(marker);
                    OnClusterRendered(cluster, marker);
                    continue;
                }
                foreach (var item in cluster.Items)
                {
                    var clusterItem = (IClusterItem)item;
                    var options = new MarkerOptions().SetPosition(clusterItem.Position).SetTitle(clusterItem.Title).SetSnippet(clusterItem.Snippet);
                    OnBeforeClusterItemRendered(item, options);
                    var marker = _map.AddMarker(options);
                    _markers.Add(marker);
                    OnClusterItemRendered(item, marker);
                }
            }
        }
    }
}

namespace Com.Google.Maps.Android.UI
{
    public class IconGenerator : Java.Lang.Object
    {
        // R.id.amu_text as aapt numbers it in the app (TalraNix.Map.Android's Resource.Id.amu_text).
        const int AmuText = 0x7f050000;
        global::Android.Views.View _contentView;
        TextView _textView;
        Drawable _background;

        /// <summary>
        /// Starts with the library's own content: a text view carrying amu_text.
        /// </summary>
        public IconGenerator(Context context)
        {
            SetContentView(new TextView(context) { Id = AmuText });
        }

        /// <summary>
        /// MakeIcon writes its text only into a text view carrying the id amu_text.
        /// </summary>
        public void SetContentView(global::Android.Views.View contentView)
        {
            _contentView = contentView;
            _textView = contentView.Id == AmuText ? contentView as TextView : null;
        }

        public void SetBackground(Drawable background)
        {
            _background = background;
        }

        public Bitmap MakeIcon(string text)
        {
            if (_textView != null)
            {
                _textView.Text = text;
            }
            return new Bitmap
            {
                Width = _contentView.MeasuredWidth,
                Height = _contentView.MeasuredHeight,
                Text = _textView?.Text,
                TextColor = _textView?.TextColor ?? default(Color),
                Background = _background
            };
        }
    }

    /// <summary>
    /// A text view as high as it is wide.
    /// </summary>
    public class SquareTextView : TextView
    {
        public SquareTextView(Context context) : base(context)
        {
        }

        internal override int MeasuredWidth => Math.Max(base.MeasuredWidth, base.MeasuredHeight);
        internal override int MeasuredHeight => MeasuredWidth;
    }
}
