/*
 * Provides a search bar view that opens by animating its own height up to the full screen height
 * and then darkening itself with a translucent black fade. Closing reverses both steps and then
 * clears the results and the query. Its focus and close commands are created in the constructor
 * and pushed out through one-way-to-source bindings, so a bound view model receives them. Those
 * commands either open the search pop-up or call CloseSearchView. OpenSearchView and
 * CloseSearchView share one in-progress flag, so only one animation runs at a time, and closing
 * restores the height saved by the last open.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using CyviTec.Common.Utils;
using CyviTec.Common.XForms.Constants;
using CyviTec.DataTransferObjects.DTO;
using TalraNix.UI.Services;
using Xamarin.Forms;

namespace CyviTec.Common.XForms.CustomControls
{
    public class SearchControl : ContentView
    {
        #region Registered Services
        /// <summary>
        /// Resolved in the constructor from DependencyService, and its screen height becomes the
        /// target height when opening.
        /// </summary>
        public IScreenSizeService ScreenSizeService { get; set; }
        #endregion

        #region Private Field
        /// <summary>
        /// Read once at construction, so later rotation or resizing does not change the height the
        /// panel opens to.
        /// </summary>
        private double _heightScreen;
        /// <summary>
        /// True from the start of an open or close until its finish callback runs. While it is set,
        /// both OpenSearchView and CloseSearchView return at once, so extra calls are dropped
        /// rather than queued.
        /// </summary>
        private bool _animationStarted;
        /// <summary>
        /// HeightRequest captured just before opening, then used as the target height when closing.
        /// </summary>
        private double _savedHeightRequest;
        /// <summary>
        /// Starts true, becomes false when the open animation finishes, and becomes true again when
        /// the close animation finishes.
        /// </summary>
        private bool _isSearchClose;
        #endregion

        #region Bindable Properties

        /// <summary>
        /// Search Text
        /// </summary>
        public static readonly BindableProperty SearchTextProperty = BindableProperty.Create("SearchText",
            typeof(string),
            typeof(SearchControl),
            string.Empty);

        public string SearchText
        {
            get { return GetValue(SearchTextProperty) as string; }
            set { SetValue(SearchTextProperty, value); }
        }

        /// <summary>
        /// Focused Command
        /// </summary>
        public static readonly BindableProperty FocusedCommandProperty = BindableProperty.Create("FocusedCommand",
            typeof(ICommand),
            typeof(SearchControl),
            null, BindingMode.OneWayToSource);

        /// <summary>
        /// Like the other command properties declared with OneWayToSource, the value the control
        /// sets here flows out to the bound source rather than in from it.
        /// </summary>
        public ICommand FocusedCommand
        {
            get { return GetValue(FocusedCommandProperty) as ICommand; }
            set { SetValue(FocusedCommandProperty, value); }
        }

        /// <summary>
        /// Close Search Command
        /// </summary>
        public static readonly BindableProperty CloseSearchCommandProperty = BindableProperty.Create("CloseSearchCommand",
            typeof(ICommand),
            typeof(SearchControl),
            null, BindingMode.OneWayToSource);

        public ICommand CloseSearchCommand
        {
            get { return GetValue(CloseSearchCommandProperty) as ICommand; }
            set { SetValue(CloseSearchCommandProperty, value); }
        }

        /// <summary>
        /// TextChanged command
        /// </summary>
        public static readonly BindableProperty TextChangedCommandProperty =
            BindableProperty.Create(propertyName: "TextChangedCommand",
                returnType: typeof(ICommand),
                declaringType: typeof(SearchControl),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWayToSource);

        public ICommand TextChangedCommand
        {
            get { return GetValue(TextChangedCommandProperty) as ICommand; }
            set { SetValue(TextChangedCommandProperty, value); }
        }

        /// <summary>
        /// ItemSelected command
        /// </summary>
        public static readonly BindableProperty ItemSelectedCommandProperty =
            BindableProperty.Create(propertyName: "ItemSelectedCommand",
                returnType: typeof(ICommand),
                declaringType: typeof(SearchControl),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWayToSource);

        public ICommand ItemSelectedCommand
        {
            get { return GetValue(ItemSelectedCommandProperty) as ICommand; }
            set { SetValue(ItemSelectedCommandProperty, value); }
        }

        /// <summary>
        /// Search List
        /// </summary>
        public static readonly BindableProperty SearchResultListProperty = BindableProperty.Create(propertyName: "SearchResultList",
            returnType: typeof(ObservableCollection<SearchResult>),
            declaringType: typeof(SearchControl),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWayToSource);

        public ObservableCollection<SearchResult> SearchResultList
        {
            get { return GetValue(SearchResultListProperty) as ObservableCollection<SearchResult>; }
            set { SetValue(SearchResultListProperty, value); }
        }

        /// <summary>
        /// Uses the default binding mode, unlike SearchResultList. CloseSearchView sets this list
        /// to null once the close animation finishes.
        /// </summary>
        public static readonly BindableProperty SearchListProperty = BindableProperty.Create("SearchList",
            typeof(ObservableCollection<SearchResult>),
            typeof(SearchControl),
            null);

        public ObservableCollection<SearchResult> SearchList
        {
            get { return GetValue(SearchListProperty) as ObservableCollection<SearchResult>; }
            set { SetValue(SearchListProperty, value); }
        }


        /// <summary>
        /// Point Of Interest List
        /// </summary>
        public static readonly BindableProperty PointOfInterestListProperty = BindableProperty.Create(propertyName: "PointOfInterestList",
            returnType: typeof(ObservableCollection<PointOfInterest>),
            declaringType: typeof(SearchControl),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWayToSource);

        public ObservableCollection<PointOfInterest> PointOfInterestList
        {
            get { return GetValue(PointOfInterestListProperty) as ObservableCollection<PointOfInterest>; }
            set { SetValue(PointOfInterestListProperty, value); }
        }

        /// <summary>
        /// Is Busy Property
        /// </summary>
        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create("IsBusy",
                typeof(bool),
                typeof(SearchControl),
                false);

        /// <summary>
        /// True only while the open animation runs; CloseSearchView never changes it.
        /// </summary>
        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        /// <summary>
        /// Is SearchOpen Property
        /// </summary>
        public static readonly BindableProperty IsSearchOpenProperty =
            BindableProperty.Create("IsSearchOpen",
                typeof(bool),
                typeof(SearchControl),
                false,
                BindingMode.OneWayToSource);

        /// <summary>
        /// Set by OpenSearchView and CloseSearchView at the start of their animations, not at the
        /// end, and reported outward through OneWayToSource. The commands read it to choose between
        /// opening the pop-up and closing the panel.
        /// </summary>
        public bool IsSearchOpen
        {
            get { return (bool)GetValue(IsSearchOpenProperty); }
            set { SetValue(IsSearchOpenProperty, value); }
        }

        /// <summary>
        /// Search Placeholder Property
        /// </summary>
        public static readonly BindableProperty SearchPlaceholderProperty =
            BindableProperty.Create("SearchPlaceholder",
                typeof(string),
                typeof(SearchControl),
                string.Empty,
                propertyChanged: SearchPlaceholderChanged);

        public string SearchPlaceholder
        {
            get { return (string)GetValue(SearchPlaceholderProperty); }
            set { SetValue(SearchPlaceholderProperty, value); }
        }

        /// <summary>
        /// Cancel Text Property
        /// </summary>
        public static readonly BindableProperty CancelTextProperty =
            BindableProperty.Create("CancelText",
                typeof(string),
                typeof(SearchControl),
                string.Empty);

        public string CancelText
        {
            get { return (string)GetValue(CancelTextProperty); }
            set { SetValue(CancelTextProperty, value); }
        }

        /// <summary>
        /// No Result Text Property
        /// </summary>
        public static readonly BindableProperty NoResultTextProperty =
            BindableProperty.Create("NoResultText",
                typeof(string),
                typeof(SearchControl),
                string.Empty);

        public string NoResultText
        {
            get { return (string)GetValue(NoResultTextProperty); }
            set { SetValue(NoResultTextProperty, value); }
        }

        /// <summary>
        /// Has No Result Property
        /// </summary>
        public static readonly BindableProperty HasNoResultProperty =
            BindableProperty.Create("HasNoResult",
                typeof(bool),
                typeof(SearchControl),
                false);

        public bool HasNoResult
        {
            get { return (bool)GetValue(HasNoResultProperty); }
            set { SetValue(HasNoResultProperty, value); }
        }

        /// <summary>
        /// ShowFilterButton
        /// </summary>
        public static readonly BindableProperty ShowFilterButtonProperty =
            BindableProperty.Create("ShowFilterButton",
                typeof(bool),
                typeof(SearchControl),
                false);

        public bool ShowFilterButton
        {
            get { return (bool)GetValue(ShowFilterButtonProperty); }
            set { SetValue(ShowFilterButtonProperty, value); }
        }

        public static readonly BindableProperty GoToFilterPageCommandProperty =
            BindableProperty.Create("GoToFilterPageCommand",
                typeof(ICommand),
                typeof(SearchControl),
                null, BindingMode.OneWayToSource);

        public ICommand GoToFilterPageCommand
        {
            get { return (ICommand)GetValue(GoToFilterPageCommandProperty); }
            set { SetValue(GoToFilterPageCommandProperty, value); }
        }

        /// <summary>
        /// TextFilterButton
        /// </summary>
        public static readonly BindableProperty TextFilterButtonProperty =
            BindableProperty.Create("TextFilterButton",
                typeof(string),
                typeof(SearchControl),
                string.Empty);

        public string TextFilterButton
        {
            get { return (string)GetValue(TextFilterButtonProperty); }
            set { SetValue(TextFilterButtonProperty, value); }
        }

        /// <summary>
        /// ImageFilterButton
        /// </summary>
        public static readonly BindableProperty ImageFilterButtonProperty =
            BindableProperty.Create("ImageFilterButton",
                typeof(string),
                typeof(SearchControl),
                string.Empty);

        public string ImageFilterButton
        {
            get { return (string)GetValue(ImageFilterButtonProperty); }
            set { SetValue(ImageFilterButtonProperty, value); }
        }

        /// <summary>
        /// Selected Item
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create("SelectedItem",
                typeof(object),
                typeof(SearchControl),
                null);

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Search View Constructor
        /// </summary>
        public SearchControl()
        {
            // DependencyService.Get returns null when no implementation is registered, so the next
            // line needs an IScreenSizeService registration before any SearchControl is built.
            ScreenSizeService = DependencyService.Get<IScreenSizeService>();

            var screenSize = ScreenSizeService.GetScreenSize();
            _heightScreen = screenSize.Height;
            _isSearchClose = true;

            // No binding has been applied yet during construction, so these properties still hold
            // their null defaults and the control installs its own handlers.
            if (FocusedCommand == null)
            {
                FocusedCommand = new Command(FocusedCommandExecute);
            }

            if (CloseSearchCommand == null)
            {
                CloseSearchCommand = new Command(CloseSearchCommandExecute);
            }

            // Applied last. The as cast yields null if the resource entry is not a Style.
            Style = ResourceConstants.SearchTemplateResource["MySearchTemplate"] as Style;
        }

        #endregion

        /// <summary>
        /// Opens the search pop-up unless the panel is already open, so focusing while it is open
        /// does nothing.
        /// </summary>
        private void FocusedCommandExecute()
        {
            // Call Page Search
            if (!IsSearchOpen)
            {
                PopUpUtils.OpenSearchPopUp();
            }
        }

        /// <summary>
        /// Works as a toggle: it closes an open panel, and otherwise behaves like the focus command
        /// and opens the pop-up.
        /// </summary>
        private void CloseSearchCommandExecute()
        {
            // Close Search Control
            if (IsSearchOpen)
            {
                CloseSearchView();
                return;
            }

            // Call Page Search
            if (!IsSearchOpen)
            {
                PopUpUtils.OpenSearchPopUp();
            }
        }

        #region Utils

        /// <summary>
        /// Open Search View
        /// </summary>
        public void OpenSearchView()
        {
            if (_animationStarted)
            {
                return;
            }

            _animationStarted = true;

            // These flags change at once rather than when the animation ends, so the commands
            // already see the panel as open while it grows.
            IsSearchOpen = true;
            IsBusy = true;
            // Saved before the height animation changes HeightRequest, so a later close can return
            // to this value.
            _savedHeightRequest = HeightRequest;
            // Total duration in milliseconds, shared by the two child animations according to
            // their fractions.
            const uint length = 500;
            var storyboard = new Animation();
            var easing = Easing.CubicOut;

            var openSearch = new Animation(d => HeightRequest = d,
                HeightRequest,
                _heightScreen,
                easing);

            // Hue, saturation and luminosity of 0 give black, and d is the alpha, rising from 0 to
            // 0.8 for a translucent overlay.
            var fadeInStoryboard = new Animation(d => BackgroundColor = Color.FromHsla(0, 0, 0, d),
                0, 0.8, easing);

            // Child animations are placed by fraction of the whole. With 500 ms, the height grows
            // during 0–350 ms and the fade runs during 350–500 ms, so darkening starts only after
            // the panel reaches full height.
            storyboard.Add(0, 0.7, openSearch);
            storyboard.Add(0.7, 1, fadeInStoryboard);

            // Committed on the main thread at 16 ms per frame. The finish callback clears the busy
            // and in-progress flags, which lets the next open or close run.
            Device.BeginInvokeOnMainThread(() => storyboard.Commit(
                     this,
                     "FadeIn",
                     16,
                     length,
                     null,
                    (action, b) =>
                    {
                        // The panel counts as fully open only after the fade has finished.
                        _isSearchClose = false;
                        IsBusy = false;
                        _animationStarted = false;
                    }));
        }

        /// <summary>
        /// Close Search View
        /// </summary>
        public void CloseSearchView()
        {
            if (_animationStarted)
            {
                return;
            }

            _animationStarted = true;

            // Cleared before the animation starts, so during the close the commands already treat
            // the panel as closed.
            IsSearchOpen = false;

            var storyboard = new Animation();
            var easing = Easing.CubicOut;

            // Shrinks from the current height back to the value saved by the last OpenSearchView.
            // If no open has happened, that value is the field's initial 0.
            var closeSearch = new Animation(d => HeightRequest = d,
                HeightRequest,
                _savedHeightRequest,
                easing);

            // Reverse fade, with alpha falling from 0.8 to 0.
            var fadeOutStoryboard = new Animation(d => BackgroundColor = Color.FromHsla(0, 0, 0, d),
                0.8, 0, easing);

            // Mirrors the opening order. With 500 ms, the fade runs during 0–150 ms and the height
            // shrinks during 150–500 ms, so the overlay is gone before the panel collapses.
            storyboard.Add(0, 0.3, fadeOutStoryboard);
            storyboard.Add(0.3, 1, closeSearch);

            // Committed under the same handle name as the open animation. The finish callback
            // clears the in-progress flag and resets the results and the query.
            Device.BeginInvokeOnMainThread(() => storyboard.Commit(
                     this,
                     "FadeIn",
                     16,
                     500,
                     null,
                     (action, b) =>
                     {
                         _animationStarted = false;
                         _isSearchClose = true;
                         // Only SearchList is reset here; SearchResultList keeps its value.
                         SearchList = null;

                         // Only a non-empty query is reset to empty, so a null SearchText stays
                         // null.
                         if (!string.IsNullOrEmpty(SearchText))
                         {
                             SearchText = string.Empty;
                         }
                     }));
        }
        #endregion

        #region PropertyChanged
        /// <summary>
        /// Search Placeholder Changed
        /// </summary>
        /// <param name="bindable">Binadble Object</param>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value</param>
        private static void SearchPlaceholderChanged(BindableObject bindable, object oldValue, object newValue) { }
        #endregion
    }
}
