/*
 * Stand-in for the Xam.Plugin.Media package, which no registry serves: only the members the
 * feedback page (CyviTec.Feedback) calls. This machine has no camera and no photo album: the image file named by
 * the environment variable CYVITEC_PHOTO stands for both the photo the user picks and the one the
 * user takes. When the variable is unset or names no existing file, the user is taken to have
 * cancelled, and the calls return null as the package does.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new FileMedia();

        private class FileMedia : IMedia
        {
            public bool IsCameraAvailable => true;

            public bool IsTakePhotoSupported => true;

            public bool IsPickPhotoSupported => true;

            public Task<bool> Initialize()
            {
                return Task.FromResult(true);
            }

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default(CancellationToken))
            {
                return Task.FromResult(Photo());
            }

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default(CancellationToken))
            {
                return Task.FromResult(Photo());
            }

            private static MediaFile Photo()
            {
                var path = Environment.GetEnvironmentVariable("CYVITEC_PHOTO");
                return !string.IsNullOrEmpty(path) && File.Exists(path) ? new MediaFile(path) : null;
            }
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<bool> Initialize();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default(CancellationToken));
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default(CancellationToken));
    }

    /// <summary>
    /// A picked or taken photo; each GetStream opens the file again.
    /// </summary>
    public class MediaFile : IDisposable
    {
        private readonly string _path;

        public MediaFile(string path)
        {
            _path = path;
        }

        public Stream GetStream()
        {
            return File.OpenRead(_path);
        }

        public void Dispose()
        {
        }
    }

    public enum PhotoSize
    {
        Full,
        Medium
    }

    public class PickMediaOptions
    {
        public int CompressionQuality { get; set; }
        public PhotoSize PhotoSize { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public bool SaveToAlbum { get; set; }
        public int CompressionQuality { get; set; }
        public PhotoSize PhotoSize { get; set; }
    }
}
