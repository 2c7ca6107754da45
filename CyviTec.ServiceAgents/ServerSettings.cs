/*
 * Base addresses of the servers the service agents call. Each agent names its production address;
 * when the environment variable CYVITEC_SERVER (e.g. http://127.0.0.1:5080) is set, read once,
 * every address keeps its path but points at that one server instead.
 */
using System;

namespace CyviTec.ServiceAgents
{
    public static class ServerSettings
    {
        private static readonly string _server = Environment.GetEnvironmentVariable("CYVITEC_SERVER");

        /// <summary>
        /// "https://backend.example/api/" stays as it is, or becomes "http://127.0.0.1:5080/api/".
        /// </summary>
        public static string Url(string productionUrl)
        {
            return string.IsNullOrEmpty(_server) ? productionUrl : _server.TrimEnd('/') + new Uri(productionUrl).AbsolutePath;
        }
    }
}
