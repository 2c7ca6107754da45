/*
 * Feedback page that hosts MainPageViewModel and drives its visual side. It writes the translated
 * "FreeEntry" placeholder into the editor. Through the editor's focus events and the model's
 * Focused property, the model clears that placeholder on focus, and the page restores it when the
 * editor is left blank. The page answers the model's ShowAddMediaPopUpExecuted by animating the
 * picture pop-up in or out, and answers SendFeedbackExecuted by swapping the main card for the
 * second card.
 */
using System;
using TalraNix.Infrastructure.Interfaces;

namespace CyviTec.Feedback.Views
{
    using CyviTec.Common.Services;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using ViewModels;
    using CyviTec.Common.XForms.Classes;

    /// <summary>
    /// Represent MyModule Main Page
    /// </summary>
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// indicate if the pop of Add media is started
        /// </summary>
        bool _animationStarted;
        /// <summary>
        /// The same translated text that the model loads separately; both must match for the page's
        /// and the model's placeholder checks to agree.
        /// </summary>
        string _textFreeEntry;
        public IViewModel ViewModel
        {
            // BindingContext is the model, and the handlers below cast it back to
            // MainPageViewModel.
            get { return (IViewModel)this.BindingContext; }
            set { this.BindingContext = value; }
        }
        public MainPage(MainPageViewModel viewModel)
        {            
            // By design NavigationBar is available
            // but you can hide it with this snippet
            NavigationPage.SetHasNavigationBar(this, false);
            DependencyService.Get<IFireBaseAnalyticsService>().RegisterScreen("Feedback", "CyviTec.Feedback.Views.MainPage");

            // Must run before FreeEntryEditor and the other named elements are used below, because
            // it creates them.
            this.InitializeComponent();

            this.ViewModel = viewModel;
            // Blocks until the translation is available, so the editor already holds its
            // placeholder when it is first shown.
            _textFreeEntry = TranslatorManager.GetTranslation("FreeEntry").Result;
            this.FreeEntryEditor.Text = _textFreeEntry;
            this.FreeEntryEditor.Focused += FreeEntryEditor_Focused;
            this.FreeEntryEditor.Unfocused += FreeEntryEditor_Unfocused;

            viewModel.ShowAddMediaPopUpExecuted += this.ViewModel_ShowAddMediaPopUpExecuted;
            viewModel.SendFeedbackExecuted += ViewModel_SendFeedbackExecuted;
        }

        private void ViewModel_SendFeedbackExecuted(object sender, EventArgs e)
        {
            // RotateYTo is started but not awaited, so the cards switch at once while the rotation
            // is still running.
            MainCard.RotateYTo(180, 250);
            MainCard.IsVisible = false;
            SecondCard.IsVisible = true;
        }

        private void FreeEntryEditor_Unfocused(object sender, FocusEventArgs e)
        {
            // Text of only spaces counts as empty: the placeholder comes back and Focused is reset
            // to false, so the next focus clears the placeholder again.
            if (string.IsNullOrEmpty(FreeEntryEditor.Text.Trim()))
            {
                FreeEntryEditor.Text = _textFreeEntry;
                (ViewModel as MainPageViewModel).Focused = false;
            }
        }

        private void FreeEntryEditor_Focused(object sender, FocusEventArgs e)
        {
            // Text the user typed is kept; only the placeholder triggers the model's delayed
            // clear.
            if (FreeEntryEditor.Text == _textFreeEntry)
                (ViewModel as MainPageViewModel).Focused = true;
            
        }

        /// <summary>
        /// Handle the click on the plus (+) button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewModel_ShowAddMediaPopUpExecuted(object sender, EventArgs e)
        {
            // Requests that arrive while an animation is running are dropped; the flag is cleared
            // again in each animation's finished callback.
            if (!this._animationStarted)
            {
                this._animationStarted = true;
                // Animation of the PopUp
                if (!((MainPageViewModel)this.ViewModel).ShowPicturePopUp)
                {
                    // Opening: the pop-up grid is shown first. Then the main grid dims to opacity
                    // 0.6 while the pop-up slides to TranslationY 0, both over 500 ms at 16 ms per
                    // frame.
                    this.popupGrid.IsVisible = true;
                    Animation storyboard = new Animation();

                    Animation bgAnimation = new Animation((d) =>
                    {
                        this.mainGrid.Opacity = d;
                    }, this.mainGrid.Opacity, 0.6, Easing.CubicOut);

                    Animation translationAnimation = new Animation((d) =>
                    {
                        this.AddMediaPopup.TranslationY = d;

                    },
                    this.AddMediaPopup.TranslationY,
                    0, Easing.CubicOut);

                    // Both child animations span 0 to 1 of the storyboard, so they run together.
                    storyboard.Add(0, 1, bgAnimation);
                    storyboard.Add(0, 1, translationAnimation);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // ShowPicturePopUp becomes true only when the slide-in has finished.
                        storyboard.Commit(this.AddMediaPopup, "FadeIn", 16, 500, Easing.Linear, (arg1, arg2) =>
                        {
                            ((MainPageViewModel)this.ViewModel).ShowPicturePopUp = true;
                            this._animationStarted = false;

                        });
                    });

                }
                else
                {
                    // Closing: the main grid fades toward opacity 0 while the pop-up slides down
                    // to TranslationY 1080, and popupGrid is hidden only when this finishes.
                    Animation storyboard = new Animation();

                    Animation bgAnimation = new Animation((d) =>
                    {
                        this.mainGrid.Opacity = d;
                    }, this.mainGrid.Opacity, 0, Easing.CubicIn);

                    Animation translationAnimation = new Animation((d) =>
                    {
                        this.AddMediaPopup.TranslationY = d;
                    },
                    this.AddMediaPopup.TranslationY,
                    1080, Easing.CubicIn);

                    storyboard.Add(0, 1, bgAnimation);
                    storyboard.Add(0, 1, translationAnimation);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        storyboard.Commit(this.AddMediaPopup, "FadeOut", 16, 500, null, (arg1, arg2) =>
                        {
                            this._animationStarted = false;
                            ((MainPageViewModel)this.ViewModel).ShowPicturePopUp = false;
                            this.popupGrid.IsVisible = false;
                        });
                    });
                }
            }            
        }
    }
}
