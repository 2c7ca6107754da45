/*
 * Turns a bool into its opposite, both ways, e.g. to show a view while another is hidden.
 */
namespace TalraNix.UI.Converters
{
    using System;
    using System.Globalization;
    using Xamarin.Forms;

    public class BooleanToNotBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool boolean && boolean);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool boolean && boolean);
        }
    }
}
