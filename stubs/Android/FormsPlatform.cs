/*
 * Stand-in for the two Android-side Forms helpers TalraNix.Map.Android calls:
 * Xamarin.Forms.Platform.Android's Color.ToAndroid() and TK.CustomMap.Droid's
 * ImageSource.ToBitmap(Context). Colour channels become bytes; an image becomes a Bitmap that keeps
 * the source it stands for (no pixels are read).
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;

namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            return new global::Android.Graphics.Color(ToByte(self.R), ToByte(self.G), ToByte(self.B), ToByte(self.A));
        }

        static byte ToByte(double channel) => (byte)Math.Round(channel * 255);
    }
}

namespace TK.CustomMap.Droid
{
    public static class ImageSourceExtensions
    {
        public static Task<Bitmap> ToBitmap(this ImageSource source, Context context)
        {
            return Task.FromResult(new Bitmap { Source = source.ToString() });
        }
    }
}
