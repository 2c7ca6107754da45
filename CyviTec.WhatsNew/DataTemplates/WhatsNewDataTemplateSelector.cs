/*
 * Chooses one of three card layouts for each list item from the flags its card view model sets.
 */
using Xamarin.Forms;
using CyviTec.WhatsNew.ViewModels;

namespace CyviTec.WhatsNew.DataTemplates
{
	public class WhatsNewDataTemplateSelector : DataTemplateSelector
	{
		private readonly DataTemplate templateWelcome;
		private readonly DataTemplate templateImageTop;
		private readonly DataTemplate templateStandard;

		public WhatsNewDataTemplateSelector()
		{
			// Templates are built once here and reused for every item instead of per call.
			templateWelcome = new DataTemplate(typeof(WelcomeTemplate));
			templateImageTop = new DataTemplate(typeof(ImageTopTemplate));
			templateStandard = new DataTemplate(typeof(StandardTemplate));
		}

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			if (item == null)
				return null;

			var card = item as MainPageViewModel.CardItem;

			// Checks run in this order, so a card flagged as several kinds gets the first match.
			if (card.IsWelcomeCard)
			{
				return templateWelcome;
			}
			if (card.IsImageTopCard)
			{
				return templateImageTop;
			}
			if (card.IsStandardCard)
			{
				return templateStandard;
			}
			
			// A card with none of the three flags gets no template.
			return null;
		}
	}
}
