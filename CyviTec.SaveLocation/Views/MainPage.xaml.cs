/*
 * Code-behind for the save-location page. It carries out the view model's events on its controls:
 * it slides the search overlay and pictogram panel in and out, focuses the level picker, and flips
 * from the form card to a second card after a confirm. The level picker's Ok and Cancel arrive as
 * MessagingCenter messages. Ok copies the picker's chosen item into the view model. Two pictogram
 * panels exist, and the same rule picks which one to animate on both open and close.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyviTec.Common.Services;
using CyviTec.Common.XForms.Helpers;
using CyviTec.SaveLocation.ViewModels;
using TalraNix.Infrastructure.Classes;

namespace CyviTec.SaveLocation.Views
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// A typed view over BindingContext, so setting it rebinds the whole page.
        /// </summary>
        public TalraNix.Infrastructure.Interfaces.IViewModel ViewModel
        {
            get
            {
                return ((TalraNix.Infrastructure.Interfaces.IViewModel)BindingContext);
            }
            set
            {
                BindingContext = value;
            }
        }

        /// <summary>
        /// The view model is handed in already built. InitializeComponent must run before the
        /// message handlers and the event hooks that use LevelPicker, SecondCard and the other
        /// named controls.
        /// </summary>
        public MainPage(MainPageViewModel viewModel)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            DependencyService.Get<IFireBaseAnalyticsService>().RegisterScreen("Save my location", GetType().FullName);

            InitializeComponent();

            // The handler takes the item at the picker's SelectedIndex; it accepts the message
            // from a sender of any type.
            MessagingCenter.Subscribe<Object>(this, "Ok_Clicked", (sender) =>
            {
                LevelPicker.Unfocus();
                (ViewModel as MainPageViewModel).SelectedLevel = LevelPicker.Items[LevelPicker.SelectedIndex];
            });

            MessagingCenter.Subscribe<Object>(this, "Cancel_Clicked", (sender) =>
            {
                LevelPicker.Unfocus();
            });


            // Each view model event is bound to a handler below.
            ViewModel = viewModel;
            viewModel.confirmLocationEvent += ViewModel_confirmLocationEvent;
            viewModel.OpenPictoControl += ViewModel_OpenPictoControl;
            viewModel.ClosePictoControl += ViewModel_ClosePictoControl;
            viewModel.OpenSearchEvent += ViewModel_OpenSearchEvent;
            viewModel.CloseSearchEvent += ViewModel_CloseSearchEvent;
            viewModel.FocusLevelPicker += ViewModel_FocusLevelPicker;
            // Starts with index 10 preselected, so an Ok without scrolling takes that item.
            LevelPicker.SelectedIndex = 10;
            // Pre-rotates the second card by 180 degrees, so the confirm flip, which turns it to
            // 360, brings it to face the user.
            SecondCard.RotateYTo(180, 250);
        }

        private void ViewModel_FocusLevelPicker(object sender, EventArgs e)
        {
            LevelPicker.Focus();
        }

        private void ViewModel_ClosePictoControl(object sender, EventArgs e)
        {


            // The Miritor panel is used when the app is Miritor or the chosen parking's country
            // code is DE or AT; otherwise the default panel is used. Over 500 ms, the dark
            // backdrop fades from alpha 0.8 to 0 in the first 150 ms, then the panel slides down
            // by HeightScreen. At the end the panel is made input-transparent so taps pass through
            // it.
            if (ViewModel.ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.Miritor || ((ViewModel as MainPageViewModel)?.SelectedParking != null && !string.IsNullOrEmpty((ViewModel as MainPageViewModel).SelectedParking.countryField.codeField) && ((ViewModel as MainPageViewModel).SelectedParking.countryField.codeField.Equals("DE") || (ViewModel as MainPageViewModel).SelectedParking.countryField.codeField.Equals("AT"))))
            {
                Animation storyboardMiritor = new Animation();

                Animation translationAnimationMiritor = new Animation((d) => PictoControlMiritor.TranslationY = d,
                    0,
                    (ViewModel as MainPageViewModel).HeightScreen,
                    Easing.CubicOut);
                Animation bgAnimationMiritor = new Animation((a) => PictoControlMiritor.BackgroundColor = Color.FromHsla(0, 0, 0, a), 0.8, 0, Easing.CubicOut);


                storyboardMiritor.Add(0, 0.3, bgAnimationMiritor);
                storyboardMiritor.Add(0.3, 1, translationAnimationMiritor);

                Device.BeginInvokeOnMainThread(() =>
                {
                    // Open and close both commit under the name "FadeIn" on this page, so starting
                    // one ends any running one. The 16 is the time per frame in milliseconds.
                    storyboardMiritor.Commit(this, "FadeIn", 16, 500, Easing.Linear, (action, b) => { PictoControlMiritor.InputTransparent = true; });
                });
            }
            else
            {
                Animation storyboard = new Animation();

                Animation translationAnimation = new Animation((d) => PictoControl.TranslationY = d,
                    0,
                    (ViewModel as MainPageViewModel).HeightScreen,
                    Easing.CubicOut);
                Animation bgAnimation = new Animation((a) => PictoControl.BackgroundColor = Color.FromHsla(0, 0, 0, a), 0.8, 0, Easing.CubicOut);


                storyboard.Add(0, 0.3, bgAnimation);
                storyboard.Add(0.3, 1, translationAnimation);

                Device.BeginInvokeOnMainThread(() =>
                {
                    storyboard.Commit(this, "FadeIn", 16, 500, Easing.Linear, (action, b) => { PictoControl.InputTransparent = true; });
                });
            }
        }

        /// <summary>
        /// Uses the same panel choice as closing. The panel slides from its current offset back to
        /// 0 over the first 350 ms, then the backdrop darkens to alpha 0.8. At the end the panel
        /// takes taps again.
        /// </summary>
        private void ViewModel_OpenPictoControl(object sender, EventArgs e)
        {

            if (ViewModel.ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.Miritor || ((ViewModel as MainPageViewModel)?.SelectedParking != null && !string.IsNullOrEmpty((ViewModel as MainPageViewModel).SelectedParking.countryField.codeField) && ((ViewModel as MainPageViewModel).SelectedParking.countryField.codeField.Equals("DE") || (ViewModel as MainPageViewModel).SelectedParking.countryField.codeField.Equals("AT"))))
            {
                Animation storyboard = new Animation();

                Animation translationAnimation = new Animation((d) => PictoControlMiritor.TranslationY = d,
                    PictoControlMiritor.TranslationY,
                    0,
                    Easing.CubicOut);
                Animation bgAnimation = new Animation((a) => PictoControlMiritor.BackgroundColor = Color.FromHsla(0, 0, 0, a), 0, 0.8, Easing.CubicOut);



                storyboard.Add(0, 0.7, translationAnimation);
                storyboard.Add(0.7, 1, bgAnimation);

                Device.BeginInvokeOnMainThread(() =>
                {
                    storyboard.Commit(this, "FadeIn", 16, 500, Easing.Linear, (action, b) => { PictoControlMiritor.InputTransparent = false; });
                });
            }
            else
            {
                Animation storyboard = new Animation();

                Animation translationAnimation = new Animation((d) => PictoControl.TranslationY = d,
                    PictoControl.TranslationY,
                    0,
                    Easing.CubicOut);
                Animation bgAnimation = new Animation((a) => PictoControl.BackgroundColor = Color.FromHsla(0, 0, 0, a), 0, 0.8, Easing.CubicOut);



                storyboard.Add(0, 0.7, translationAnimation);
                storyboard.Add(0.7, 1, bgAnimation);

                Device.BeginInvokeOnMainThread(() =>
                {
                    storyboard.Commit(this, "FadeIn", 16, 500, Easing.Linear, (action, b) => { PictoControl.InputTransparent = false; });
                });
            }
        }

        /// <summary>
        /// Makes the closed overlay input-transparent so it does not catch taps meant for the form.
        /// </summary>
        private void ViewModel_CloseSearchEvent(object sender, EventArgs e)
        {
            searchControl.CloseSearchView();
            searchControl.InputTransparent = true;
        }

        /// <summary>
        /// On iOS it briefly focuses and unfocuses a hidden entry, then sets the placeholder text
        /// and waits for the translation to finish before going on.
        /// </summary>
        private void ViewModel_OpenSearchEvent(object sender, EventArgs e)
        {
            searchControl.OpenSearchView();
            searchControl.InputTransparent = false;

            if (Device.OS == TargetPlatform.iOS)
            {
                InvisibleEntry.Focus();
                InvisibleEntry.Unfocus();
                (ViewModel as MainPageViewModel).SearchBarPlaceholder = Common.XForms.Classes.TranslatorManager.GetTranslation("searchParking").Result;
            }
        }

        /// <summary>
        /// Swaps which card is visible and rotates both over 350 ms: the main card to 180 degrees
        /// and the second card from 180 to 360.
        /// </summary>
        private void ViewModel_confirmLocationEvent(object sender, EventArgs e)
        {
            MainCard.IsVisible = false;
            SecondCard.IsVisible = true;

            MainCard.RotateYTo(180, 350);
            SecondCard.RotateYTo(360, 350);
        }
    }
}
