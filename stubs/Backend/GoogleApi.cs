/*
 * Stand-in for the Google Maps web services the app calls (production base
 * https://maps.googleapis.example/maps/api/), in Google's plain JSON: Places nearby search over the
 * places in Seed/places.json, nearest first, and Distance Matrix with distances computed from the
 * coordinates and times from a travel speed per mode.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CyviTec.Backend
{
    internal static class GoogleApi
    {
        public static void Map(WebApplication app)
        {
            var places = BackendServer.Seed("places").AsArray();

            // Unlike Google's Nearby Search, this stub reads no key or radius. Every seed place
            // whose name contains the keyword, or whose type is the keyword, comes back in one
            // page, nearest first rather than by prominence.
            app.MapGet("/maps/api/place/nearbysearch/json", (string location, string keyword) =>
            {
                var from = Coordinates(location);
                if (from == null)
                    return Results.Json(new { status = "INVALID_REQUEST", error_message = "location must be lat,lng", results = new JsonArray() });
                var found = places
                    .Where(p => string.IsNullOrEmpty(keyword) || ((string)p["name"]).Contains(keyword, StringComparison.OrdinalIgnoreCase)
                                || p["types"].AsArray().Any(t => string.Equals((string)t, keyword, StringComparison.OrdinalIgnoreCase)))
                    .OrderBy(p => BackendServer.Distance(from[0], from[1], (double)p["geometry"]["location"]["lat"], (double)p["geometry"]["location"]["lng"]))
                    .Select(p => p.DeepClone()).ToList();
                return Results.Json(new { status = found.Count == 0 ? "ZERO_RESULTS" : "OK", results = found });
            });

            // origins and destinations are "lat,lng" lists separated by '|'; one row per origin.
            app.MapGet("/maps/api/distancematrix/json", (string origins, string destinations, string mode) =>
            {
                var from = (origins ?? "").Split('|').Select(Coordinates).ToList();
                var to = (destinations ?? "").Split('|').Select(Coordinates).ToList();
                if (from.Concat(to).Any(c => c == null))
                    return Results.Json(new { status = "INVALID_REQUEST", error_message = "origins and destinations must be lat,lng" });
                // Metres per second: walking 5 km/h, bicycling 15 km/h, driving (Google's default) 40 km/h in town.
                double speed = mode == "walking" ? 5 / 3.6 : mode == "bicycling" ? 15 / 3.6 : 40 / 3.6;
                return Results.Json(new
                {
                    origin_addresses = origins.Split('|'),
                    destination_addresses = destinations.Split('|'),
                    rows = from.Select(o => new
                    {
                        elements = to.Select(d =>
                        {
                            // This is a straight line, not the road distance Google measures.
                            // Transit, like any mode other than walking or bicycling, gets the
                            // driving speed, and the addresses echo the raw lat,lng text.
                            int metres = (int)Math.Round(BackendServer.Distance(o[0], o[1], d[0], d[1]));
                            int seconds = (int)Math.Round(metres / speed);
                            return new
                            {
                                distance = new { text = metres < 1000 ? metres + " m" : (metres / 1000.0).ToString("0.0", CultureInfo.InvariantCulture) + " km", value = metres },
                                duration = new { text = Duration(seconds), value = seconds },
                                status = "OK"
                            };
                        })
                    }),
                    status = "OK"
                });
            });
        }

        static double[] Coordinates(string text)
        {
            var parts = (text ?? "").Split(',');
            return parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                   && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lng) ? new[] { lat, lng } : null;
        }

        /// <summary>
        /// As Google writes it: "1 min", "25 mins", "1 hour 5 mins".
        /// </summary>
        static string Duration(int seconds)
        {
            int minutes = Math.Max(1, (int)Math.Round(seconds / 60.0)), hours = minutes / 60;
            string rest = minutes % 60 == 1 ? "1 min" : minutes % 60 + " mins";
            return hours == 0 ? rest : (hours == 1 ? "1 hour" : hours + " hours") + (minutes % 60 == 0 ? "" : " " + rest);
        }
    }
}
