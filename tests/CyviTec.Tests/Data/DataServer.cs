/*
 * Starts the back-end stand-in once per test run on a free port, as the test assembly loads, and
 * points the service agents at it (CYVITEC_SERVER, read once by the agents) before any test makes
 * one; gives the operations a container with the shared HttpClient, as App.RegisterTypes does.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using CyviTec.Backend;
using Microsoft.Practices.Unity;
using TalraNix.Infrastructure.Classes;

namespace CyviTec.Tests.Data
{
    public static class DataServer
    {
        public static readonly string Url = Start();

        [ModuleInitializer]
        internal static void StartFirst() => _ = Url;

        static string Start()
        {
            string url = BackendServer.Start("http://127.0.0.1:0").Urls.First();
            Environment.SetEnvironmentVariable("CYVITEC_SERVER", url);
            return url;
        }

        public static void UseContainer()
        {
            TalraNixApplication.Container = new UnityContainer();
            TalraNixApplication.Container.RegisterInstance(new HttpClient { BaseAddress = new Uri(Url) }, new ContainerControlledLifetimeManager());
        }
    }
}
