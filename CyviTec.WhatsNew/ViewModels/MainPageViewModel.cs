/*
 * Builds the cards of the What's new carousel and drives the carousel through events. On
 * NavigatedTo it asks the app for a push-notification subscription and notes whether the page is
 * shown as onboarding. It then loads every card text by translation key, builds the card list for
 * the country (a DE variant, plus a price card for BE only) and raises CardListReady. The Next
 * button only raises NextCard, so moving the carousel is left to that event's handler. Skip goes
 * to login and Back to the previous page.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using CyviTec.Common.Services;
using CyviTec.Common.XForms.Classes;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using Microsoft.Practices.Unity;
using CyviTec.DataTransferObjects.DTO;
using Xamarin.Forms;
using TalraNix.Communication.Classes;
using CyviTec.Common.Interfaces;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.WhatsNew.ViewModels
{
	public class MainPageViewModel : BaseViewModel, INavigated
	{
		#region properties

		/// <summary>
		/// Both events are raised with null EventArgs; the view model keeps no reference to the
		/// carousel and relies on their subscribers.
		/// </summary>
		public event EventHandler CardListReady;
		public event EventHandler NextCard;

		#region UI TEXTS

		/// <summary>
		/// Filled by SetUiText and copied into the cards by SetCardsList; the DE variants serve the
		/// list built for LPDPA, DE and AU.
		/// </summary>
		private string _welcomeTxt;
		private string _welcomeTxtDE;
		private string _ixrevoNewsTxt;
		private string _ixrevoNewMobileAppTxt;
		private string _ixrevoNewMobileAppTxtDE;
		private string _theParkingLocatorTxt;
		private string _easilyFindParkingsTxt;
		private string _priceSimulatorTxt;
		private string _estimatedPriceTxt;
		private string _easilyCalculatePriceTxt;
		private string _saveMyLocationTxt;
		private string _neverForgetParkedCarTxt;
		private string _newsTxt;
		private string _stayUpToDate;
		private string _stayUpToDateDE;

		#endregion UI TEXTS

		private ObservableCollection<CardItem> _cardsList;
		private string _selectedCardItem;
		/// <summary>
		/// Set to true only by NavigatedTo when the navigation parameters hold "IsOnboarding";
		/// nothing here sets it back to false.
		/// </summary>
		private bool _isOnboarding;

		public ObservableCollection<CardItem> CardsList
		{
			get => _cardsList;
			set
			{
				SetField(ref _cardsList, value);
			}
		}

		public string SelectedCardItem
		{
			get => _selectedCardItem;
			set
			{
				SetField(ref _selectedCardItem, value);
			}
		}

		public bool IsOnboarding
        {
			get => _isOnboarding;
			set
			{
				SetField(ref _isOnboarding, value);
			}
		}

		public ICommand NextCommand
		{
			get
			{
				return new Command(NextCommandExecute);
			}
		}

		public ICommand BackCommand
		{
			get
			{
				return new Command(BackCommandExecute);
			}
		}

		public ICommand SkipCommand
		{
			get
			{
				return new Command(SkipCommandExecute);
			}
		}

		#endregion

		#region constructor

		public MainPageViewModel(IUnityContainer container, IShellViewModel shellViewModel) : base (container, shellViewModel)
		{
			Title = "MyModule Main Page";
		}

		#endregion

		#region methods

		public override void NavigatedFrom()
		{
		}

		public async override void NavigatedTo(NavigationParameters navigationParameters)
		{
			(Application.Current as IPushNotificationApplication).RaisePushNotificationSubscriptionRequest();

			// Only the key's presence counts, not its value; it is removed once read, so the same
			// parameters object no longer carries it.
			if (navigationParameters.Parameters.ContainsKey("IsOnboarding"))
			{
				IsOnboarding = true;
				navigationParameters.Parameters.Remove( "IsOnboarding");
			}

			// Awaited before the cards are built because each CardItem copies the text fields when
			// it is created; texts loaded later would not reach the cards.
			await SetUiText();
			SetCardsList();
		}

		/// <summary>
		/// Titles are upper-cased and body texts kept as translated. The catch ends the whole
		/// sequence at the first failure, for example ToUpper on a null translation. That field and
		/// all later ones then stay null, and the cards are built with those nulls.
		/// </summary>
		private async Task SetUiText()
        {
			try
			{
				_welcomeTxt = (await TranslatorManager.GetTranslation("welcomeNewIxrevo")).ToUpper();
				_welcomeTxtDE = (await TranslatorManager.GetTranslation("welcomeNewIxrevoDE")).ToUpper();
				_ixrevoNewsTxt = (await TranslatorManager.GetTranslation("ixrevoNews")).ToUpper();
				_ixrevoNewMobileAppTxt = await TranslatorManager.GetTranslation("ixrevoNewMobileApp");
				_ixrevoNewMobileAppTxtDE = await TranslatorManager.GetTranslation("ixrevoNewMobileAppDE");
				_theParkingLocatorTxt = (await TranslatorManager.GetTranslation("theParkingLocator")).ToUpper();
				_easilyFindParkingsTxt = await TranslatorManager.GetTranslation("easilyFindParkings");
				_priceSimulatorTxt = (await TranslatorManager.GetTranslation("priceSimulator")).ToUpper();
				_estimatedPriceTxt = (await TranslatorManager.GetTranslation("estimatedPrice")).ToUpper();
				_easilyCalculatePriceTxt = await TranslatorManager.GetTranslation("easilyCalculatePrice");
				_saveMyLocationTxt = (await TranslatorManager.GetTranslation("saveMyLocation")).ToUpper();
				_neverForgetParkedCarTxt = await TranslatorManager.GetTranslation("neverForgetParkedCar");
				_newsTxt = (await TranslatorManager.GetTranslation("news")).ToUpper();
				_stayUpToDate = await TranslatorManager.GetTranslation("stayUpToDate");
				_stayUpToDateDE = await TranslatorManager.GetTranslation("stayUpToDateDE");
			}
			catch (Exception)
			{				
			}
		}

		private void SetCardsList()
		{
			// The country decides the card set: a null country, or an ISO code other than DE, AU
			// or BE, gives the default four cards.
			Country country = ShellViewModel.GetApplicationProperty("Country") as Country;

			var mainCardsList = new List<CardItem>();

			// String.Equals is ordinal and case-sensitive, so "de" would not match. LPDPA, DE and
			// AU get welcome, parking locator, save location and news, with the DE texts for
			// welcome and news, and no price-simulator card.
			if (ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.LPDPA
				|| (country != null && (country.ISO != null && (country.ISO.Equals("DE") || country.ISO.Equals("AU")))))
			{
				mainCardsList.Add(new CardItem()
				{
					IsWelcomeCard = true, 
					Title = _welcomeTxtDE, 
					TitleIcon = "ixrevologo.png", 
					MainText = _ixrevoNewMobileAppTxtDE, 
					ParentViewModel = this, 
					NextButton = "next.png"
				});

				mainCardsList.Add(new CardItem()
				{
					IsImageTopCard = true, 
					Title = _theParkingLocatorTxt, 
					MainText = _easilyFindParkingsTxt, 
					PictureLarge = "parkinglocator_noshadow.png", 
					ParentViewModel = this, 
					NextButton = "next.png"
				});

				mainCardsList.Add(new CardItem()
				{
					IsStandardCard = true, 
					Title = _saveMyLocationTxt, 
					TitleIcon = "savelocationYellow.png", 
					PictureLarge = "savelocationimage", 
					MainText = _neverForgetParkedCarTxt, 
					ParentViewModel = this, 
					NextButton = "next.png"
				});

				// The last card gets confirm.png instead of next.png, in both branches.
				mainCardsList.Add(new CardItem()
				{
					IsStandardCard = true, 
					Title = _ixrevoNewsTxt, 
					TitleIcon = "newsYellow.png", 
					MainText = _stayUpToDateDE, 
					PictureSmall = "ixrevonews.png", 
					ParentViewModel = this, 
					NextButton = "confirm.png"
				});				
			}
			else
			{
				mainCardsList.Add(new CardItem()
				{
					IsWelcomeCard = true, 
					Title = _welcomeTxt, 
					TitleIcon = "ixrevologo.png", 
					MainText = _ixrevoNewMobileAppTxt, 
					ParentViewModel = this, 
					NextButton = "next.png"
				});

				mainCardsList.Add(new CardItem()
				{
					IsImageTopCard = true, 
					Title = _theParkingLocatorTxt, 
					MainText = _easilyFindParkingsTxt, 
					PictureLarge = "parkinglocator_noshadow.png", 
					ParentViewModel = this, 
					NextButton = "next.png"
				});

				// Example: ISO "BE" gives five cards, with the price simulator third, while "FR"
				// gives four. The check sits only in this branch, so the LPDPA application never
				// shows this card.
				if (country != null && (country.ISO != null && (country.ISO.Equals("BE"))))
				{
					mainCardsList.Add(new CardItem()
					{
						IsStandardCard = true, 
						Title = _priceSimulatorTxt, 
						Title2 = _estimatedPriceTxt, 
						TitleIcon = "pricesimulatorYellow.png", 
						Icon = "estimatedprice.png", 
						MainText = _easilyCalculatePriceTxt, 
						ParentViewModel = this, 
						NextButton = "next.png"
					});				
				}

				mainCardsList.Add(new CardItem()
				{
					IsStandardCard = true, 
					Title = _saveMyLocationTxt, 
					TitleIcon = "savelocationYellow.png", 
					PictureLarge = "savelocationimage", 
					MainText = _neverForgetParkedCarTxt, 
					ParentViewModel = this, 
					NextButton = "next.png"
				});

				mainCardsList.Add(new CardItem()
				{
					IsStandardCard = true, 
					Title = _ixrevoNewsTxt, 
					TitleIcon = "newsYellow.png", 
					MainText = _stayUpToDate, 
					PictureSmall = "ixrevonews.png", 
					ParentViewModel = this, 
					NextButton = "confirm.png"
				});
			}

			// A fresh collection replaces any earlier one, so calling this again rebuilds the list
			// rather than appending to it.
			CardsList = new ObservableCollection<CardItem>(mainCardsList);

			// Raised after CardsList is assigned, so handlers already find the new cards.
			if (CardListReady != null)
			{
				CardListReady(this, null);
			}
		}


		/// <summary>
		/// Changes no state; advancing is done by NextCard's subscribers, and nothing happens if
		/// none is attached.
		/// </summary>
		private void NextCommandExecute()
		{
			if (NextCard != null)
			{
				NextCard(this, null);
			}
		}

		/// <summary>
		/// Skips the remaining cards and goes straight to login.
		/// </summary>
		private void SkipCommandExecute()
		{
			ShellViewModel.NavigateToLogin();
		}

		private void BackCommandExecute()
		{
			ShellViewModel.NavigateToPrevious(false, null, true);
		}

		/// <summary>
		/// Data loading happens in NavigatedTo instead; this method and the three hooks below are
		/// left empty.
		/// </summary>
		public override void LoadData(NavigationParameters navigationParameters)
		{
		}

		public override void ActionNoConnexionException()
		{
		}

		public override void ActionServiceException(ServiceException ex)
		{

		}

		public override void ActionUnHandledException(Exception ex)
		{

		}
		#endregion

		#region nested types

		/// <summary>
		/// One carousel card. Only the properties raise change notification through SetField; the
		/// three flags are plain fields, set once when SetCardsList creates the card.
		/// </summary>
		public class CardItem : NotifyPropertyChangedViewModel
		{
			/// <summary>
			/// Exactly one of these three is set to true on every card that SetCardsList builds.
			/// </summary>
			public bool IsWelcomeCard;
			public bool IsImageTopCard;
			public bool IsStandardCard;
			private string _title;
			private string _title2;
			private string _title1Size;
			private string _title2Size;
			private string _text1;
			private string _text2;
			private string _titleIcon;
			private string _icon;
			private string _mainText;
			private string _pictureLarge;
			private string _pictureSmall;
			private string _nextButton;

			/// <summary>
			/// Every card built by SetCardsList points back to that view model.
			/// </summary>
			public BaseViewModel ParentViewModel { get; set; }

			public string Title
			{
				get => _title;
				set
				{
					SetField(ref _title, value);
				}
			}

			public string Title2
			{
				get => _title2;
				set
				{
					SetField(ref _title2, value);
				}
			}

			public string Title1Size
			{
				get => _title1Size;
				set
				{
					SetField(ref _title1Size, value);
				}
			}

			public string Title2Size
			{
				get => _title2Size;
				set
				{
					SetField(ref _title2Size, value);
				}
			}

			public string Text1
			{
				get => _text1;
				set
				{
					SetField(ref _text1, value);
				}
			}

			public string Text2
			{
				get => _text2;
				set
				{
					SetField(ref _text2, value);
				}
			}

			public string TitleIcon
			{
				get => _titleIcon;
				set
				{
					SetField(ref _titleIcon, value);
				}
			}

			public string Icon
			{
				get => _icon;
				set
				{
					SetField(ref _icon, value);
				}
			}

			public string MainText
			{
				get => _mainText;
				set
				{
					SetField(ref _mainText, value);
				}
			}

			public string PictureLarge
			{
				get => _pictureLarge;
				set
				{
					SetField(ref _pictureLarge, value);
				}
			}

			public string PictureSmall
			{
				get => _pictureSmall;
				set
				{
					SetField(ref _pictureSmall, value);
				}
			}

			/// <summary>
			/// Image name for the card's button: next.png on every card but the last, which uses
			/// confirm.png.
			/// </summary>
			public string NextButton
			{
				get => _nextButton;
				set
				{
					SetField(ref _nextButton, value);
				}
			}

		}

		#endregion
	}
}
