/*
 * Carousel view of a What's new CardItem: the welcome card (logo, title, text), and the button to the next card.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyviTec.WhatsNew.DataTemplates
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WelcomeTemplate : ContentView
	{
		public WelcomeTemplate()
		{
			InitializeComponent();
		}
	}
}
