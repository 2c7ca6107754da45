/*
 * Moves or scales ParallaxView from the scroll position, because the Scrolled handler calls
 * Parallax on every scroll event. It does nothing on Windows or Windows Phone, or when no
 * ParallaxView is set.
 */
namespace TalraNix.UI.CustomControls
{
    using Xamarin.Forms;

    public class ParallaxScrollView : ScrollView
    {
        public static readonly BindableProperty ParallaxViewProperty = BindableProperty.Create("ParallaxView", typeof(View), typeof(ParallaxScrollView));

        private double parallaxViewHeight;

        public ParallaxScrollView()
            : base()
        {
            this.Scrolled += (object sender, ScrolledEventArgs e) =>
                {
                    Parallax();
                };
        }

        public View ParallaxView
        {
            get { return (View)base.GetValue(ParallaxViewProperty); }
            set { base.SetValue(ParallaxViewProperty, value); }
        }

        public void Parallax()
        {
            if (this.ParallaxView == null || Device.OS == TargetPlatform.Windows || Device.OS == TargetPlatform.WinPhone)
            {
                return;
            }

            // The header height is captured at the first call where the stored value is not yet
            // positive, and is then reused as the base for scaling.
            if (this.parallaxViewHeight <= 0)
            {
                this.parallaxViewHeight = this.ParallaxView.Height;
            }

            // Example: ScrollY 100 gives -(int)40 = -40, so the header rises 40 while the content
            // scrolls 100. ScrollY 0 gives 0, which skips the first branch and, on iOS, yields
            // Scale 1 and TranslationY 0.
            var offsetY = -(int)((float)this.ScrollY / 2.5f);

            if (offsetY < 0)
            {
                this.ParallaxView.Scale = 1;
                this.ParallaxView.TranslationY = offsetY;
            }
            else if (Device.OS == TargetPlatform.iOS)
            {
                // Example: with height 200 and ScrollY -50, newHeight is 250, Scale becomes 1.25
                // and TranslationY becomes 25, which enlarges the header while the content is
                // pulled down.
                var newHeight = this.parallaxViewHeight + (this.ScrollY * -1);
                this.ParallaxView.Scale = newHeight / this.parallaxViewHeight;
                this.ParallaxView.TranslationY = -(ScrollY / 2);
            }
            else
            {
                this.ParallaxView.Scale = 1;
                this.ParallaxView.TranslationY = 0;
            }
        }
    }
}
