/*
 * Stand-in for the Xamarin.Android (Mono.Android) types TalraNix.Map.Android calls: a context with
 * its display density and drawable resources, colours, bitmaps, drawables and the views an icon is
 * laid out from. Nothing is drawn: each object keeps what is set on it, and a view measures itself
 * from its padding and text.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Util;
using Android.Views;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public Resources Resources { get; } = new Resources();

        /// <summary>
        /// The drawable of a resource id (the numbers aapt gives, 0x7f…).
        /// </summary>
        public Drawable GetDrawable(int id)
        {
            return new Drawable { ResourceId = id };
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Sp = 2
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Pixels per density-independent pixel: 1 on a 160 dpi screen.
        /// </summary>
        public float Density { get; set; } = 1;
    }

    public class SparseArray<E> : Java.Lang.Object
    {
        readonly Dictionary<int, E> _values = new Dictionary<int, E>();

        public E Get(int key)
        {
            return _values.TryGetValue(key, out E value) ? value : default(E);
        }

        public void Put(int key, E value)
        {
            _values[key] = value;
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color Green => new Color(0, 255, 0, 255);

        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; }
    }

    /// <summary>
    /// An image: the text, text colour and background drawn into it and its size in pixels, or the
    /// image source it was decoded from.
    /// </summary>
    public class Bitmap : Java.Lang.Object
    {
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public string Text { get; internal set; }
        public Color TextColor { get; internal set; }
        public Drawable Background { get; internal set; }
        public string Source { get; internal set; }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        /// <summary>
        /// The resource the drawable was loaded from; 0 for one built in code.
        /// </summary>
        public int ResourceId { get; internal set; }
    }

    public class ShapeDrawable : Drawable
    {
        public ShapeDrawable(Shape s)
        {
            Shape = s;
        }

        public Shape Shape { get; }
        public Paint Paint { get; } = new Paint();
    }

    /// <summary>
    /// Layers draw in order, the first at the bottom.
    /// </summary>
    public class LayerDrawable : Drawable
    {
        readonly Drawable[] _layers;

        public LayerDrawable(Drawable[] layers)
        {
            _layers = layers;
        }

        public int NumberOfLayers => _layers.Length;

        public Drawable GetDrawable(int index)
        {
            return _layers[index];
        }
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public class Shape : Java.Lang.Object
    {
    }

    public class OvalShape : Shape
    {
    }
}

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        Top = 48
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public Color BackgroundColor { get; private set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public int Id { get; set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        internal virtual int MeasuredWidth => PaddingLeft + PaddingRight;
        internal virtual int MeasuredHeight => PaddingTop + PaddingBottom;
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; }
            public int Height { get; }
        }
    }
}

namespace Android.Widget
{
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height)
            {
                Gravity = gravity;
            }

            public GravityFlags Gravity { get; }
        }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }
        public GravityFlags Gravity { get; set; }
        public Color TextColor { get; private set; }

        /// <summary>
        /// In pixels.
        /// </summary>
        public float TextSize { get; private set; }

        public void SetTextColor(Color color)
        {
            TextColor = color;
        }

        /// <summary>
        /// Scaled pixels (Sp, the one unit here) become pixels at the display's density.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size)
        {
            TextSize = size * Context.Resources.DisplayMetrics.Density;
        }

        // A glyph is taken as 0.6 of the text size wide.
        internal override int MeasuredWidth => base.MeasuredWidth + (int)(0.6f * TextSize * (Text ?? "").Length);
        internal override int MeasuredHeight => base.MeasuredHeight + (int)TextSize;
    }
}
