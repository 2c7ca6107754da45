/*
 * Shows a swipeable carousel of cards and moves through it at the view model's request. The
 * constructor hides the navigation bar, registers the screen with analytics, binds the view model
 * and subscribes to its two events. The carousel is built only when CardListReady fires, and
 * NextCard then advances it or leaves the page after the last card.
 */
using CarouselView.FormsPlugin.Abstractions;
using CyviTec.Common.Services;
using CyviTec.WhatsNew.DataTemplates;
using CyviTec.WhatsNew.ViewModels;
using TalraNix.Infrastructure.Interfaces;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyviTec.WhatsNew.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage {
        /// <summary>
        /// Stays null until CardListReady fires, so a NextCard raised before that would dereference
        /// null.
        /// </summary>
        private CarouselViewControl _carousel;

        public new IViewModel ViewModel {
            get {
                return (IViewModel)this.BindingContext;
            }
            set { BindingContext = value; }
        }
        public MainPage(MainPageViewModel viewModel) {
            NavigationPage.SetHasNavigationBar(this, false);
            DependencyService.Get<IFireBaseAnalyticsService>().RegisterScreen("What's new", this.GetType().FullName);
            InitializeComponent();
            ViewModel = viewModel;
            // Subscribed after InitializeComponent because the CardListReady handler adds to
            // CarouselContainer, which the XAML creates.
            viewModel.NextCard += ViewModel_NextCard;
            viewModel.CardListReady += ViewModel_CardListReady;
        }

        private void ViewModel_CardListReady(object sender, EventArgs e) {
            _carousel = new CarouselViewControl {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                PageIndicatorTintColor = Color.FromHex("80ffffff"),
                CurrentPageIndicatorTintColor = Color.White,
                BackgroundColor = Color.Transparent,
                PageIndicators = true
            };

            _carousel.ItemTemplate = new WhatsNewDataTemplateSelector();
            _carousel.ItemsSource = (ViewModel as MainPageViewModel).CardsList;

            CarouselContainer.Children.Add(_carousel);
        }

        private void ViewModel_NextCard(object sender, EventArgs e) {
            var viewModel = (ViewModel as MainPageViewModel);
            // With 3 cards, positions 0 and 1 advance one page and position 2 leaves the page; any
            // other position does nothing.
            if (_carousel.Position < viewModel.CardsList.Count - 1) {
                _carousel.SetCurrentPage(_carousel.Position + 1);
            } else if (_carousel.Position == viewModel.CardsList.Count - 1) {
                // Onboarding ends at login, while otherwise the user returns to the previous page.
                if (!viewModel.IsOnboarding)
                    viewModel.ShellViewModel.NavigateToPrevious(false, null, true);
                else
                    viewModel.ShellViewModel.NavigateToLogin();
            }
        }
    }
}
