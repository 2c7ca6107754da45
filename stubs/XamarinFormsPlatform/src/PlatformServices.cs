/*
 * Stand-in for the services a phone's Forms.Init hands to Xamarin.Forms (Device.PlatformServices,
 * Device.Info, the animation ticker, the system resources), for this machine: an Android phone of
 * 411x823 at scale 1 whose UI thread is Platform.UiThread. Native controls are measured from their
 * text and font size; animations run in 16 ms frames as fast as the UI thread allows.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace XamarinFormsPlatform
{
    internal class PlatformServices : IPlatformServices
    {
        private static readonly HttpClient _httpClient = new HttpClient();

        public bool IsInvokeRequired => Thread.CurrentThread != Platform.UiThread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Platform.Post(action);

        public Ticker CreateTicker() => new FrameTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Title: return 24;
                case NamedSize.Header: return 96;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => _httpClient.GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// The image cache of UriImageSource: a directory under the machine's temporary folder.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => new DirectoryStore(Path.Combine(Path.GetTempPath(), "xamarin-forms-store"));

        public void OpenUriAction(Uri uri) => Platform.OpenUri(uri);

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>
        /// Calls back on the UI thread after each interval until the callback returns false.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Platform.Post(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Text controls take their text's width (0.55 em a character, wrapped to the width given) and
        /// 1.3 em a line, input controls a padding around it; lists and web views fill the space given
        /// up to the screen; other controls 40x40.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var screen = Device.Info.ScaledScreenSize;
            if (view is ListView || view is ItemsView || view is WebView)
                return new SizeRequest(new Size(Math.Min(widthConstraint, screen.Width), Math.Min(heightConstraint, screen.Height)));
            string text = view is Label label && label.FormattedText != null
                ? label.FormattedText.ToString()
                : Property(view, "Text") as string;
            if (text == null)
                return new SizeRequest(new Size(40, 40));
            double fontSize = Property(view, "FontSize") as double? ?? 14;
            double padding = view is Label ? 0 : 16;
            double textWidth = text.Length * fontSize * 0.55;
            double width = Math.Min(textWidth, widthConstraint - 2 * padding);
            double lines = width > 0 ? Math.Max(1, Math.Ceiling(textWidth / width)) : 1;
            return new SizeRequest(new Size(Math.Max(width, 0) + 2 * padding, lines * fontSize * 1.3 + 2 * padding));
        }

        /// <summary>
        /// The value of the target's public property of that name (the most derived one), null when it has none.
        /// </summary>
        internal static object Property(object target, string name) =>
            target.GetType().GetProperties().FirstOrDefault(property => property.Name == name && property.GetIndexParameters().Length == 0)?.GetValue(target);

        /// <summary>
        /// While animations run, sends a 16 ms frame each turn of the UI thread's queue.
        /// </summary>
        private class FrameTicker : Ticker
        {
            private bool _enabled, _queued;

            protected override void EnableTimer()
            {
                _enabled = true;
                if (_queued)
                    return;
                _queued = true;
                Platform.Post(Tick);
            }

            protected override void DisableTimer() => _enabled = false;

            private void Tick()
            {
                _queued = false;
                if (!_enabled)
                    return;
                SendSignals(16);
                if (_enabled)
                    EnableTimer();
            }
        }
    }

    internal class ScreenInfo : DeviceInfo
    {
        public ScreenInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(411, 823);

        public override Size ScaledScreenSize => PixelScreenSize;

        public override double ScalingFactor => 1;
    }

    internal class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Isolated storage of the application as a plain directory.
    /// </summary>
    internal class DirectoryStore : IIsolatedStorageFile
    {
        private readonly string _root;

        public DirectoryStore(string root)
        {
            _root = root;
            Directory.CreateDirectory(root);
        }

        private string Full(string path) => Path.Combine(_root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
    }
}
