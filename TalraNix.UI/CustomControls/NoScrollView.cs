/*
 * ScrollView subclass with an empty constructor and no behavior of its own.
 */
namespace TalraNix.UI.CustomControls
{
    using Xamarin.Forms;

    public class NoScrollView : ScrollView
    {
        public NoScrollView()
        {
        }
    }
}
