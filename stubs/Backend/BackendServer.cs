/*
 * Stand-in for the servers the app calls, which cannot be reached from this machine: the in-house
 * back-end API (BackendApi), the P-card back-office API (PCardApi) and the Google Maps web services
 * (GoogleApi), served together by one ASP.NET Core program on 127.0.0.1 with the production paths.
 * Each server keeps its state in memory, starting from the JSON files in Seed/.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace CyviTec.Backend
{
    public static class BackendServer
    {
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null)
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            // The agents read and write PascalCase or lower-camel names exactly as the DTOs spell them.
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();
            BackendApi.Map(app);
            PCardApi.Map(app);
            GoogleApi.Map(app);
            return app;
        }

        /// <summary>
        /// Starts the servers in-process, e.g. on "http://127.0.0.1:0" (a free port, then read from app.Urls).
        /// </summary>
        public static WebApplication Start(string url)
        {
            var app = Create(new[] { "--urls", url });
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        internal static JsonNode Seed(string name)
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Seed", name + ".json")), null,
                new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
        }

        /// <summary>
        /// Distance in metres between two coordinates (haversine).
        /// </summary>
        internal static double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            double rad = Math.PI / 180, dLat = (lat2 - lat1) * rad, dLon = (lon2 - lon1) * rad;
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1 * rad) * Math.Cos(lat2 * rad) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 2 * 6371000 * Math.Asin(Math.Sqrt(a));
        }
    }
}
