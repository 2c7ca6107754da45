/*
 * What the phone's map renderer shows and does, in the console: the map's centre, its pins (each
 * numbered: tapping one is a touch on that pin) and routes, and the commands
 *   pin ID | longpress lat lon | gps lat lon
 * that play a touch on a pin, a long press on the map, and the device moving.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TK.CustomMap;
using TK.CustomMap.Overlays;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using XamarinFormsPlatform;

namespace CyviTec.Host
{
    public static class MapConsole
    {
        public static void Register(ConsoleRenderer renderer)
        {
            renderer.Printers.Add(element =>
            {
                if (!(element is TKCustomMap map))
                    return false;
                renderer.Line(string.Format(CultureInfo.InvariantCulture, "map centred on {0:0.####},{1:0.####}", map.MapCenter.Latitude, map.MapCenter.Longitude));
                foreach (var pin in Pins(map))
                {
                    var number = renderer.Number((Action)(() => map.SelectPin(pin)));
                    renderer.Line($"[{number}] pin {pin.ID}: {pin.Title} | {pin.Subtitle} | {pin.Image}{(pin == map.SelectedPin ? " (selected)" : "")}");
                }
                foreach (var route in map.Routes?.OfType<TKRoute>() ?? Enumerable.Empty<TKRoute>())
                {
                    renderer.Line(string.Format(CultureInfo.InvariantCulture, "route {0:0.####},{1:0.####} -> {2:0.####},{3:0.####}",
                        route.Source.Latitude, route.Source.Longitude, route.Destination.Latitude, route.Destination.Longitude));
                }
                return true;
            });
            renderer.Commands["pin"] = id =>
            {
                var map = Maps(XamarinFormsPlatform.Platform.CurrentPage).First();
                map.SelectPin(Pins(map).First(pin => pin.ID == id.Trim()));
            };
            renderer.Commands["longpress"] = position => Maps(XamarinFormsPlatform.Platform.CurrentPage).First().LongPress(PhoneHead.ParsePosition(position));
            renderer.Commands["gps"] = position => PhoneHead.MoveTo(PhoneHead.ParsePosition(position));
        }

        public static IEnumerable<TKCustomMap> Maps(Element element)
        {
            if (element is TKCustomMap map)
                return new[] { map };
            return element == null ? Enumerable.Empty<TKCustomMap>() : ((IElementController)element).LogicalChildren.SelectMany(Maps);
        }

        private static IEnumerable<TKCustomMapPin> Pins(TKCustomMap map) => map.CustomPins?.OfType<TKCustomMapPin>() ?? Enumerable.Empty<TKCustomMapPin>();
    }
}
