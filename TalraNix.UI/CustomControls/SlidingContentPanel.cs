/*
 * Base page of a side menu: the page that a MasterDetailPage shows as its Master.
 */
namespace TalraNix.UI.CustomControls
{
    using Xamarin.Forms;

    public class SlidingContentPanel : ContentPage
    {
    }
}
