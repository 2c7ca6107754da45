/*
 * Stand-in for the CarouselView.FormsPlugin package, which no registry serves: only the members the
 * What's new page (CyviTec.WhatsNew) and the map page (CyviTec.Map) use. CarouselViewControl is Xamarin.Forms 5's
 * CarouselView (items built from ItemTemplate, which may be a DataTemplateSelector; Position is the
 * item shown) with the plugin's page-indicator settings kept as bindable values and its
 * SetCurrentPage, which moves to another item.
 */
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public class CarouselViewControl : Xamarin.Forms.CarouselView
    {
        public static readonly BindableProperty PageIndicatorsProperty = BindableProperty.Create(nameof(PageIndicators), typeof(bool), typeof(CarouselViewControl), false);
        public bool PageIndicators
        {
            get { return (bool)GetValue(PageIndicatorsProperty); }
            set { SetValue(PageIndicatorsProperty, value); }
        }

        public static readonly BindableProperty PageIndicatorTintColorProperty = BindableProperty.Create(nameof(PageIndicatorTintColor), typeof(Color), typeof(CarouselViewControl), Color.Silver);
        public Color PageIndicatorTintColor
        {
            get { return (Color)GetValue(PageIndicatorTintColorProperty); }
            set { SetValue(PageIndicatorTintColorProperty, value); }
        }

        public static readonly BindableProperty CurrentPageIndicatorTintColorProperty = BindableProperty.Create(nameof(CurrentPageIndicatorTintColor), typeof(Color), typeof(CarouselViewControl), Color.Gray);
        public Color CurrentPageIndicatorTintColor
        {
            get { return (Color)GetValue(CurrentPageIndicatorTintColorProperty); }
            set { SetValue(CurrentPageIndicatorTintColorProperty, value); }
        }

        /// <summary>
        /// Shows the item at that index.
        /// </summary>
        public void SetCurrentPage(int index)
        {
            Position = index;
        }
    }
}
