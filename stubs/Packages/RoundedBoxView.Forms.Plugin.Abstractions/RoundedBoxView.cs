/*
 * Stand-in for the RoundedBoxView plugin package, which no registry serves: only the members the
 * account module's LoginPage sets. RoundedBoxView is a BoxView that keeps a border colour and
 * thickness and hands its corner radius (one value for the four corners) on to BoxView.CornerRadius.
 */
using Xamarin.Forms;

namespace RoundedBoxView.Forms.Plugin.Abstractions
{
    public class RoundedBoxView : BoxView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(RoundedBoxView), Color.Default);

        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create("BorderThickness", typeof(int), typeof(RoundedBoxView), 0);

        public static new readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(RoundedBoxView), 0d,
            propertyChanged: (bindable, oldValue, newValue) => ((BoxView)bindable).CornerRadius = (double)newValue);
    }
}
