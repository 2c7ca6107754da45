/*
 * Draws clustered pins on the Google map. Single-pin markers take their title, subtitle, position
 * and icon from the wrapped pin. Each cluster gets a badge built from the cluster.png drawable,
 * with its count drawn by an IconGenerator whose text view is prepared in the constructor. After
 * each pin marker is drawn, ClusterItemRendered is raised with the item and marker as the sender.
 */
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Util;
using Xamarin.Forms;
using Android.Views;
using Android.Widget;
using TalraNix.Map.Android.Interfaces;
using Xamarin.Forms.Platform.Android;
using TalraNix.Map.CustomControls;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using TK.CustomMap.Droid;
using Com.Google.Maps.Android.UI;
using Com.Google.Maps.Android.Clustering;
using Com.Google.Maps.Android.Clustering.View;

namespace TalraNix.Map.Android.Classes
{
    public class ClusterRenderer : DefaultClusterRenderer
    {
        TalraNix.Map.CustomControls.TKCustomMapExtended _formsMap;
        private float mDensity;
        Context _context;
        ClusterManager _clusterManager;
        private IconGenerator _mClusterIconGenerator;
        public event EventHandler ClusterItemRendered;

        /// <summary>
        /// The fields are set before MakeSquareTextView runs because it reads the context and the
        /// Forms map's ClusterTextColor.
        /// </summary>
        public ClusterRenderer(Context p0, GoogleMap p1, ClusterManager p2, TKCustomMapExtended formsMap) : base(p0, p1, p2)
        {
            _formsMap = formsMap;
            _context = p0;
            _mClusterIconGenerator = new IconGenerator(_context);
            // The content view must be set before MakeIcon is called, since MakeIcon draws the
            // count into it.
            _mClusterIconGenerator.SetContentView(MakeSquareTextView(_context));
            _clusterManager = p2;
            mDensity = _context.Resources.DisplayMetrics.Density;
        }

        protected ClusterRenderer(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        /// <summary>
        /// Descriptors are keyed by image file name, so each file is turned into a bitmap once per
        /// renderer.
        /// </summary>
        private Dictionary<string, BitmapDescriptor> _cachedPins = new Dictionary<string, BitmapDescriptor>();

        protected override void OnBeforeClusterItemRendered(Java.Lang.Object p0, MarkerOptions p1)
        {
            // Items that do not implement IClusterItemExtended keep the options the base renderer
            // gives them.
            if(p0 is IClusterItemExtended ci)
            {
                p1.SetSnippet(ci.TKCustomMapPin.Subtitle);
                p1.SetPosition(ci.Position);
                // A null pin title becomes an empty string.
                p1.SetTitle(ci.TKCustomMapPin.Title != null ? ci.TKCustomMapPin.Title : "");
                p1.SetIcon(ci.Icon);
            }
            base.OnBeforeClusterItemRendered(p0, p1);
        }
        protected override void OnClusterRendered(ICluster p0, Marker p1)
        {
            base.OnClusterRendered(p0, p1);
        }

        protected override void OnClusterItemRendered(Java.Lang.Object p0, Marker p1)
        {
            base.OnClusterItemRendered(p0, p1);
            // The sender is a pair of the item and its new marker; the key is null when the item
            // is not an IClusterItemExtended.
            ClusterItemRendered?.Invoke(new KeyValuePair<IClusterItemExtended, Marker>(p0 as IClusterItemExtended, p1), null);
        }

        protected override void OnBeforeClusterRendered(ICluster p0, MarkerOptions p1)
        {
            base.OnBeforeClusterRendered(p0, p1);
            if (ImageSource.FromFile("cluster.png") != null)
            {
                // The library rounds the cluster size down to a bucket: 7 pins give bucket 7 and
                // text 7, while 23 pins give bucket 20 and text 20+.
                var bucket = GetBucket(p0);
                SparseArray<BitmapDescriptor> icons = new SparseArray<BitmapDescriptor>();
                BitmapDescriptor descriptor = icons.Get(bucket);
                if (descriptor == null)
                {
                    // The background is rebuilt for each cluster: a transparent oval under the
                    // cluster.png drawable.
                    _mClusterIconGenerator.SetBackground(MakeClusterBackground());
                    descriptor = BitmapDescriptorFactory.FromBitmap(_mClusterIconGenerator.MakeIcon(GetClusterText(bucket)));
                    icons.Put(bucket, descriptor);
                }
                p1.SetIcon(descriptor);
            }
        }

        private LayerDrawable MakeClusterBackground()
        {
            var shapeDrawable = new ShapeDrawable(new OvalShape());
            shapeDrawable.Paint.Color = Xamarin.Forms.Color.Transparent.ToAndroid();
            // Layers draw in array order, so the image sits on top of the oval.
            return new LayerDrawable(new Drawable[] { shapeDrawable, _context.GetDrawable(Resource.Drawable.cluster) });
        }

        SquareTextView MakeSquareTextView(Context context)
        {
            global::Android.Views.View frameLayout = new FrameLayout(_context);
            frameLayout.SetBackgroundColor(global::Android.Graphics.Color.Green);
            frameLayout.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent, GravityFlags.Top);
            SquareTextView squareTextView = new SquareTextView(context);
            var layoutParams = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            squareTextView.Gravity = GravityFlags.Top;
            squareTextView.LayoutParameters = layoutParams;
            // IconGenerator writes the count into the text view carrying this id, so the id must
            // stay.
            squareTextView.Id = Resource.Id.amu_text;
            squareTextView.SetTextColor(_formsMap.ClusterTextColor.ToAndroid());
            squareTextView.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 12);
            // This is 12 dp of padding in pixels: at density 2.0 it is 24.
            int twelveDpi = (int)(12 * _context.Resources.DisplayMetrics.Density);
            squareTextView.SetPadding(twelveDpi, twelveDpi, twelveDpi, twelveDpi);
            mDensity = _context.Resources.DisplayMetrics.Density;
            return squareTextView;
        }

        private async Task<BitmapDescriptor> GenerateClusterImage(ImageSource image)
        {
            BitmapDescriptor descriptor = null;
            try
            {
                // A null image returns a null descriptor.
                if (image != null)
                {
                    var fileImageSource = image as FileImageSource;
                    if (fileImageSource != null)
                    {
                        if (_cachedPins.ContainsKey(fileImageSource.File))
                        {
                            descriptor = _cachedPins[fileImageSource];
                        }
                        else
                        {
                            // Conversion errors here or below are caught and fall back to the
                            // default marker.
                            descriptor = BitmapDescriptorFactory.FromBitmap(await fileImageSource.ToBitmap(_context));

                            // The key is checked again because another call may have added the
                            // same file during the await.
                            if (!_cachedPins.ContainsKey(fileImageSource.File))
                                _cachedPins.Add(fileImageSource.File, descriptor);
                        }
                    }
                    else
                    {
                        // Sources that are not files are converted on every call, without caching.
                        descriptor = BitmapDescriptorFactory.FromBitmap(await image.ToBitmap(_context));
                    }

                }
            }
            catch (Exception)
            {
                descriptor = BitmapDescriptorFactory.DefaultMarker();
            }

            return descriptor;
        }
    }
}
