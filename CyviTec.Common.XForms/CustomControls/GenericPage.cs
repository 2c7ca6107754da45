/*
 * A page whose root grid can hold the filter pop-ups over its content; HidePopUp closes them.
 */
using System.Linq;
using CyviTec.Common.XForms.Views;
using Xamarin.Forms;

namespace CyviTec.Common.XForms.CustomControls
{
    public class GenericPage : ContentPage
    {
        public void HidePopUp()
        {
            var grid = (Grid)Content;
            foreach (var popUp in grid.Children.Where(c => c is FilterDbPopup || c is FilterPCardPopup).ToList())
            {
                grid.Children.Remove(popUp);
            }
        }
    }
}
