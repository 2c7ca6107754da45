/*
 * Carousel view of a What's new CardItem: a card with its large picture above the title and text, and the button to the next card.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyviTec.WhatsNew.DataTemplates
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ImageTopTemplate : ContentView
	{
		public ImageTopTemplate()
		{
			InitializeComponent();
		}
	}
}
