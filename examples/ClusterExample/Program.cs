/*
 * Example of the Android clustering library (TalraNix.Map.Android) on the Android stand-in
 * (stubs/Android). It plays the part of an Android head's map renderer: it puts car park pins on a
 * TKCustomMapExtended, gives them to a ClusterManagerExtended and a ClusterRenderer on the stand-in
 * Google map, clusters them, prints each marker (title, snippet, icon) and each cluster badge
 * (text, text colour), then taps a marker to show MarkerClicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics.Drawables;
using TalraNix.Map.Android.Classes;
using TalraNix.Map.Android.Interfaces;
using TalraNix.Map.CustomControls;
using TK.CustomMap;
using TK.CustomMap.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace ClusterExample
{
    static class Program
    {
        static async Task Main()
        {
            var pins = new List<TKCustomMapPin>
            {
                new TKCustomMapPin { ID = "midi", Title = "Gare du Midi", Subtitle = "Rue de France 2", Image = "parkingpin_pcard.png", Position = new Position(50.8357, 4.3360) },
                new TKCustomMapPin { ID = "airport", Subtitle = "no name given", Image = "parkingRed.png", Position = new Position(50.9010, 4.4844) }
            };
            // Six car parks around the Grand-Place and 23 around the Groenplaats lie close enough to group.
            for (int i = 0; i < 6; i++)
            {
                pins.Add(new TKCustomMapPin { ID = "bxl" + i, Title = "Brussels " + i, Image = "parkingpin.png", Position = new Position(50.8467 + i % 3 * 0.0005, 4.3525 + i / 3 * 0.0008) });
            }
            for (int i = 0; i < 23; i++)
            {
                pins.Add(new TKCustomMapPin { ID = "antw" + i, Title = "Antwerp " + i, Image = "parkingpin_db.png", Position = new Position(51.2194 + i % 5 * 0.0004, 4.4025 + i / 5 * 0.0006) });
            }
            var formsMap = new TKCustomMapExtended(MapSpan.FromCenterAndRadius(new Position(50.8467, 4.3525), Distance.FromKilometers(2.5)))
            {
                ClusterTextColor = Color.FromHex("#014180"),
                IsClusteringEnabled = true,
                CustomPins = pins,
                PinSelectedCommand = new Command<TKCustomMapPin>(pin => Console.WriteLine($"PinSelectedCommand ran with {pin.ID}"))
            };

            // The renderer's part: a device at density 2 and a camera at street level.
            var context = new Context();
            context.Resources.DisplayMetrics.Density = 2;
            var googleMap = new GoogleMap { Zoom = 14 };
            var clusterManager = new ClusterManagerExtended(context, googleMap, formsMap);
            var renderer = new ClusterRenderer(context, googleMap, clusterManager, formsMap);
            clusterManager.Renderer = renderer;
            googleMap.SetOnMarkerClickListener(clusterManager);
            var pinOfMarker = new Dictionary<Marker, TKCustomMapPin>();
            renderer.ClusterItemRendered += (sender, e) =>
            {
                var rendered = (KeyValuePair<IClusterItemExtended, Marker>)sender;
                pinOfMarker[rendered.Value] = rendered.Key.TKCustomMapPin;
            };
            clusterManager.MarkerClicked += (sender, e) =>
            {
                var marker = (Marker)sender;
                Console.WriteLine($"MarkerClicked: \"{marker.Title}\"");
                if (pinOfMarker.TryGetValue(marker, out TKCustomMapPin pin))
                {
                    formsMap.SelectPin(pin);
                }
            };

            foreach (var pin in formsMap.CustomPins)
            {
                clusterManager.AddItem(new ClusterItem(pin, BitmapDescriptorFactory.FromBitmap(await pin.Image.ToBitmap(context))));
            }
            clusterManager.Cluster();

            foreach (var marker in googleMap.Markers)
            {
                var icon = marker.Icon.Bitmap;
                if (pinOfMarker.ContainsKey(marker))
                {
                    Console.WriteLine($"marker \"{marker.Title}\" / \"{marker.Snippet}\" at {marker.Position.Latitude:F4}, {marker.Position.Longitude:F4}, icon {icon.Source}");
                    continue;
                }
                var background = (LayerDrawable)icon.Background;
                var oval = (ShapeDrawable)background.GetDrawable(0);
                Console.WriteLine($"cluster badge \"{icon.Text}\" in {icon.TextColor} at {marker.Position.Latitude:F4}, {marker.Position.Longitude:F4}, {icon.Width}x{icon.Height} px on an oval of {oval.Paint.Color} under drawable 0x{background.GetDrawable(1).ResourceId:X8}");
            }

            var tapped = googleMap.Markers.First(pinOfMarker.ContainsKey);
            Console.WriteLine($"tap on \"{tapped.Title}\"");
            bool consumed = googleMap.ClickMarker(tapped);
            Console.WriteLine($"tap consumed: {consumed}, selected pin: {formsMap.SelectedPin?.ID}");
        }
    }
}
