/*
 * The app's platform head for this machine, as the Android and iOS heads are on phones: it starts
 * Xamarin.Forms (the platform stand-in), registers this machine's implementation of each platform
 * service the shared code asks for, creates the App and hands it what a phone would: push
 * subscription, an app link, and the GPS position.
 * Settings (environment variables): CYVITEC_APP the build's application identifier (default 0, the
 * main app; 1 the partner build); CYVITEC_POSITION the device's position "lat,lon" (default
 * Brussels); CYVITEC_SERVER the servers' address (read by the service agents); CYVITEC_DATA the
 * app's data directory (read by the storage stand-ins).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using CyviTec.Common.Interfaces;
using CyviTec.Common.Services;
using TalraNix.UI.Services;
using TK.CustomMap;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using XamarinFormsPlatform;

namespace CyviTec.Host
{
    public static class PhoneHead
    {
        private static readonly HashSet<TKCustomMap> _locatedMaps = new HashSet<TKCustomMap>();
        private static bool _gpsStarted;

        /// <summary>
        /// The device's position, as its GPS would give it.
        /// </summary>
        public static Position Position { get; set; } = ParsePosition(Environment.GetEnvironmentVariable("CYVITEC_POSITION") ?? "50.8466,4.3517");

        public static App Start(string appLink = null)
        {
            XamarinFormsPlatform.Platform.Init();
            DependencyService.Register<IConnectivityService, Connectivity>();
            DependencyService.Register<IScreenSizeService, ScreenSize>();
            DependencyService.Register<IFireBaseAnalyticsService, AnalyticsLog>();
            DependencyService.Register<IThirdPartyApplicationLauncher, ApplicationLauncher>();
            DependencyService.Register<IPlatformSpecificUtils, PlatformUtils>();
            DependencyService.Register<TalraNix.Map.IMapService, MapService>();
            DependencyService.Register<TalraNix.Infrastructure.Interfaces.IDependencyInjectionContainer, DependencyInjectionContainer>();

            int.TryParse(Environment.GetEnvironmentVariable("CYVITEC_APP"), out var applicationIdentifier);
            var app = XamarinFormsPlatform.Platform.Start(() =>
            {
                var created = new App(applicationIdentifier);
                created.PushNotificationSubscriptionRequested += (sender, e) => App.RegisterGuid();
                return created;
            });
            if (!string.IsNullOrEmpty(appLink))
            {
                XamarinFormsPlatform.Platform.Invoke(() => app.SendOnAppLinkRequestReceived(new Uri(appLink)));
            }
            if (!_gpsStarted)
            {
                _gpsStarted = true;
                XamarinFormsPlatform.Platform.Invoke(() => Device.StartTimer(TimeSpan.FromMilliseconds(500), LocateUser));
            }
            return app;
        }

        /// <summary>
        /// The GPS: a map that shows the user gets the device's position once.
        /// </summary>
        private static bool LocateUser()
        {
            foreach (var map in MapConsole.Maps(XamarinFormsPlatform.Platform.CurrentPage).Where(m => m.IsShowingUser && _locatedMaps.Add(m)))
            {
                map.ChangeUserLocation(Position);
            }
            return true;
        }

        /// <summary>
        /// The device moved: every map that shows the user hears it.
        /// </summary>
        public static void MoveTo(Position position)
        {
            Position = position;
            _locatedMaps.Clear();
            LocateUser();
        }

        public static Position ParsePosition(string text)
        {
            var parts = text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return new Position(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }

        #region Platform services

        private class Connectivity : IConnectivityService
        {
            public bool IsConnected() => NetworkInterface.GetIsNetworkAvailable();
        }

        private class ScreenSize : IScreenSizeService
        {
            public Size GetScreenSize() => Device.Info.ScaledScreenSize;
        }

        private class AnalyticsLog : IFireBaseAnalyticsService
        {
            public void RegisterScreen(string screenName, string screenClass) => Console.Error.WriteLine($"(analytics: screen \"{screenName}\" {screenClass})");
        }

        /// <summary>
        /// No other app is installed here: the web address is opened, as the phone does then.
        /// </summary>
        private class ApplicationLauncher : IThirdPartyApplicationLauncher
        {
            public void LaunchThirdPartyApplication(string androidPackageName, string iosUrl, string webUrl) => Device.OpenUri(new Uri(webUrl));
        }

        private class PlatformUtils : IPlatformSpecificUtils
        {
            public string GetVersion() => typeof(App).Assembly.GetName().Version.ToString(3);
        }

        /// <summary>
        /// The car-park selection screens' own map, centred on the device's position.
        /// </summary>
        private class MapService : TalraNix.Map.IMapService
        {
            public TalraNix.Map.MapControl GetMap(CyviTec.Common.XForms.Enumeration.OperatingSystemMapsScheme scheme) => new TalraNix.Map.MapControl(MapSpan.FromCenterAndRadius(Position, Distance.FromKilometers(1)));
        }

        private class DependencyInjectionContainer : TalraNix.Infrastructure.Interfaces.IDependencyInjectionContainer
        {
            public Microsoft.Practices.Unity.IUnityContainer Container => TalraNix.Infrastructure.Classes.TalraNixApplication.Container;
        }

        #endregion
    }
}
