/*
 * Code-behind for a popup view that animates itself in when constructed and out when its view
 * model raises ClosePopupEvent. Each direction builds a storyboard of two sub-animations on one
 * timeline: the popup grid's vertical offset and the opacity of the main grid's black background.
 * The shared _animationStarted flag makes any show or close request ignored while an animation
 * runs, and each finish callback resets it. The constructor also removes the subscribe controls
 * for countries outside a fixed ISO list and moves the login controls up.
 */
using CyviTec.Common.XForms.CustomControls;
using CyviTec.Common.XForms.ViewModels;
using System;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;
using CyviTec.Common.XForms.Classes;
using TalraNix.UI.UserControls;

namespace CyviTec.Common.XForms.Views
{
    public partial class PCardPopup : ContentView, IView
    {
        #region Fields
        /// <summary>
        /// True from an animation's start until its finish callback runs.
        /// </summary>
        bool _animationStarted;
        #endregion

        public IViewModel ViewModel
        {
            get { return BindingContext as IViewModel; }
            set { BindingContext = value; }
        }

        public PCardPopup(PCardPopupViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;

            DataTransferObjects.DTO.Country country = viewModel.ShellViewModel.GetApplicationProperty("Country") as DataTransferObjects.DTO.Country;
            // For any ISO code not in this list, the four subscribe controls are removed from the
            // grid.
            if (country.ISO != "BE" && country.ISO != "DE" && country.ISO != "AU" && country.ISO != "FR" && country.ISO != "NL" && country.ISO != "PO")
            {
                PCardGrid.Children.Remove(PCardPopUpTitle);
                PCardGrid.Children.Remove(SubscribeTitle);
                PCardGrid.Children.Remove(SubscribeText);
                PCardGrid.Children.Remove(SubscribeButton);

                // Moves the login text and button to rows 2 and 3 once the subscribe controls are
                // gone.
                Grid.SetRow(LoginText, 2);
                Grid.SetRow(LoginButton, 3);
            }

            // The show animation starts before the close handler is attached on the next line.
            ShowPopupAnimation();
            viewModel.ClosePopupEvent += ViewModel_ClosePopupEvent;
        }

        private void ViewModel_ClosePopupEvent(object sender, EventArgs e)
        {
            if (!_animationStarted)
            {
                _animationStarted = true;
                Animation storyboard = new Animation();

                // Slides from offset 0 down to the view model's TranslationY, which is the screen
                // height.
                Animation TextAnimation = new Animation(f => PopupGrid.TranslationY = f, 0, (ViewModel as PCardPopupViewModel).TranslationY, Easing.CubicOut);
                Animation BackgroundAnimation = new Animation(f => MainGrid.BackgroundColor = Color.FromHsla(0, 0, 0, f), 0.8, 0, Easing.CubicOut);
                // Over the 500 ms run, the background fades from alpha 0.8 to 0 in the first 30%
                // (150 ms), then the popup slides out in the remaining 70% (350 ms).
                storyboard.Add(0, 0.3, BackgroundAnimation);
                storyboard.Add(0.3, 1, TextAnimation);

                Device.BeginInvokeOnMainThread(() => storyboard.Commit(this, "FadeIn", 16, 500, Easing.Linear, (action, b) =>
                {
                    _animationStarted = false;
                    // Hiding the view and making it input-transparent lets touches pass through
                    // once the slide ends.
                    IsVisible = false;
                    InputTransparent = true;
                }));
            }
        }

        void ShowPopupAnimation()
        {
            if (!_animationStarted)
            {

                _animationStarted = true;
                // The view is made visible and hit-testable before the slide in begins.
                IsVisible = true;
                InputTransparent = false;
                Animation storyboard = new Animation();

                // Starts from whatever offset the grid currently has, such as the screen height
                // left by a previous close, and ends at 0.
                Animation TextAnimation = new Animation(f => PopupGrid.TranslationY = f, PopupGrid.TranslationY, 0, Easing.CubicOut);
                Animation BackgroundAnimation = new Animation(f => MainGrid.BackgroundColor = Color.FromHsla(0, 0, 0, f), 0, 0.8, Easing.CubicOut);
                // The slide takes the first 70% (350 ms), then the background darkens from alpha 0
                // to 0.8 in the last 30% (150 ms).
                storyboard.Add(0, 0.7, TextAnimation);
                storyboard.Add(0.7, 1, BackgroundAnimation);

                // The storyboard is committed with a 16 ms frame rate and a 500 ms length,
                // matching the close animation.
                Device.BeginInvokeOnMainThread(() => storyboard.Commit(this, "FadeIn", 16, 500, Easing.Linear, (action, b) =>
                {
                    _animationStarted = false;
                }));
            }
        }
    }
}
