/*
 * Carousel view of a What's new CardItem: a card with title icon, one or two titles, an optional icon, pictures and text, and the button to the next card.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyviTec.WhatsNew.DataTemplates
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StandardTemplate : ContentView
	{
		public StandardTemplate()
		{
			InitializeComponent();
		}
	}
}
