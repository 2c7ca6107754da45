/*
 * Code-behind for the details page. It hides the navigation bar, logs the screen with the
 * analytics service and binds the DetailsViewModel. It shows or hides the GPS app popup when the
 * view model raises its events. Showing slides the popup to TranslationY 0 and then fades in a
 * dark backdrop. Hiding fades the backdrop out first and slides the popup down to 300, and only
 * then makes the backdrop hidden and let touches through.
 */
using System;
using CyviTec.Common;
using CyviTec.Common.Services;
using CyviTec.Common.XForms.Map;
using CyviTec.Map.ViewModels;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Essentials;
using TK.CustomMap;
using CyviTec.DataTransferObjects;
using Xamarin.Forms.Maps;
using CyviTec.Common.XForms.Enumeration;

namespace CyviTec.Map.Views
{
    public partial class DetailsView : ContentPage
    {
        public IViewModel ViewModel
        {
            get
            {
                // A direct cast, so a binding context that does not implement IViewModel throws
                // here; a null context returns null.
                return (IViewModel)BindingContext;
            }

            set
            {
                BindingContext = value;
            }
        }

        public DetailsView(DetailsViewModel viewModel)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            DependencyService.Get<IFireBaseAnalyticsService>().RegisterScreen("Details parking", "CyviTec.Map.Views.DetailsView");

            // Must run before BackgroundPopupGpsChooseApp is used, because it creates the elements
            // named in XAML.
            InitializeComponent();

            ViewModel = viewModel;
            BackgroundPopupGpsChooseApp.IsVisible = false;
            viewModel.ShowGpsChooseAppEvent += ViewModel_ShowGpsChooseAppEvent;
            viewModel.HideGpsChooseAppEvent += ViewModel_HideGpsChooseAppEvent;
        }

        private void ViewModel_HideGpsChooseAppEvent(object sender, EventArgs e)
        {
            HideGpsChooseAppPopup();
        }

        private void ViewModel_ShowGpsChooseAppEvent(object sender, EventArgs e)
        {
            ShowGpsChooseAppPopup();
        }

        private void ShowGpsChooseAppPopup()
        {
            // TranslationY 0 means the popup is already shown, so the show is skipped rather than
            // replayed.
            if (popupGpsChooseApp.TranslationY != 0)
            {
                // The backdrop becomes visible and takes touches before the animation starts, so
                // it blocks the page beneath during the fade.
                BackgroundPopupGpsChooseApp.InputTransparent = false;
                BackgroundPopupGpsChooseApp.IsVisible = true;

                Animation storyboard = new Animation();

                Animation popupAnimation = new Animation(
                        d => popupGpsChooseApp.TranslationY = d,
                        popupGpsChooseApp.TranslationY, 0,
                        Easing.CubicOut);

                Animation BackgroundAnimation = new Animation(
                        a => BackgroundPopupGpsChooseApp.BackgroundColor = Color.FromHsla(0, 0, 0, a),
                        0, 0.8,
                        Easing.CubicOut);

                // Child ranges are fractions of the 500 ms total, so the popup slides during the
                // first 350 ms and the backdrop alpha rises from 0 to 0.8 during the last 150 ms.
                storyboard.Add(0, 0.7, popupAnimation);//AnimateChild
                storyboard.Add(0.7, 1, BackgroundAnimation);//AnimateParent
                // Changes to UI properties must happen on the main thread, and the event may be
                // raised from another thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // HideGpsChooseAppPopup uses the same name, FadeIn, on the same page, so
                    // committing one animation cancels the other if it is still running.
                    storyboard.Commit(this,
                        "FadeIn",
                        16,//Fluidity of the animation - number of milliseconds we use to update the animation
                        500,
                        null,
                        (d, b) =>
                        {
                        },
                        null);
                });

            }
        }

        private void HideGpsChooseAppPopup()
        {
            Animation storyboard = new Animation();

            // Starts from the popup's current offset, so a hide that interrupts a show still ends
            // with the popup at 300.
            Animation popupAnimation = new Animation(
                    d => popupGpsChooseApp.TranslationY = d,
                    popupGpsChooseApp.TranslationY, 300,
                    Easing.CubicOut);

            Animation BackgroundAnimation = new Animation(
                    a => BackgroundPopupGpsChooseApp.BackgroundColor = Color.FromHsla(0, 0, 0, a),
                    0.8, 0,
                    Easing.CubicOut);

            // The backdrop alpha falls from 0.8 to 0 over the first 150 ms, then the popup slides
            // over the remaining 350 ms.
            storyboard.Add(0, 0.3, BackgroundAnimation);
            storyboard.Add(0.3, 1, popupAnimation);
            Device.BeginInvokeOnMainThread(() =>
            {
                storyboard.Commit(this,
                    "FadeIn",
                    16,//Fluidity of the animation - number of milliseconds we use to update the animation
                    500,
                    null,
                    (d, b) =>
                    {
                        // The backdrop is made click-through and hidden only in the finish
                        // callback, so it keeps blocking touches until the animation ends.
                        BackgroundPopupGpsChooseApp.InputTransparent = true;
                        BackgroundPopupGpsChooseApp.IsVisible = false;
                    },
                    null);
            });
        }
    }
}
