/*
 * Shows one content view at a time from a stack, inside a single page. Navigate fades out the
 * current view, pushes the new one and copies its title, menu buttons and menu visibility onto the
 * page, then fades it in. The back button pops the stack and restores the previous view the same
 * way. The page itself also fades in when it appears and out when it disappears.
 */
namespace TalraNix.UI.CustomControls
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    public class GenericPage : ContentPage
    {
        #region BINDABLE PROPERTIES

        /// <summary>
        /// This property and the menu and visibility properties below are written only by
        /// RefreshPageProperties, which copies them from a content view.
        /// </summary>
        public static readonly BindableProperty TopMenuLeftButtonsProperty = BindableProperty.Create(nameof(TopMenuLeftButtons), typeof(IEnumerable), typeof(GenericPage));
        public IEnumerable TopMenuLeftButtons
        {
            get { return (IEnumerable)this.GetValue(TopMenuLeftButtonsProperty); }
            set { SetValue(TopMenuLeftButtonsProperty, value); }
        }

        public static readonly BindableProperty TopMenuRightButtonsProperty = BindableProperty.Create(nameof(TopMenuRightButtons), typeof(IEnumerable), typeof(GenericPage));
        public IEnumerable TopMenuRightButtons
        {
            get { return (IEnumerable)this.GetValue(TopMenuRightButtonsProperty); }
            set { SetValue(TopMenuRightButtonsProperty, value); }
        }

        public static readonly BindableProperty BottomMenuButtonsProperty = BindableProperty.Create(nameof(BottomMenuButtons), typeof(IEnumerable), typeof(GenericPage));
        public IEnumerable BottomMenuButtons
        {
            get { return (IEnumerable)this.GetValue(BottomMenuButtonsProperty); }
            set { SetValue(BottomMenuButtonsProperty, value); }
        }

        public static readonly BindableProperty IsVisibleBottomMenuProperty = BindableProperty.Create(nameof(IsVisibleBottomMenu), typeof(bool), typeof(GenericPage), true);
        public bool IsVisibleBottomMenu
        {
            get { return (bool)this.GetValue(IsVisibleBottomMenuProperty); }
            set { SetValue(IsVisibleBottomMenuProperty, value); }
        }

        public static readonly BindableProperty IsVisibleTopMenuProperty = BindableProperty.Create(nameof(IsVisibleTopMenu), typeof(bool), typeof(GenericPage), true);
        public bool IsVisibleTopMenu
        {
            get { return (bool)this.GetValue(IsVisibleTopMenuProperty); }
            set { SetValue(IsVisibleTopMenuProperty, value); }
        }
        #endregion


        /// <summary>
        /// The top of the stack is the current view. The entries below it are earlier views, newest
        /// first, and back presses return to them.
        /// </summary>
        public Stack<GenericPageContentView> _contentNavigationStack = new Stack<GenericPageContentView>();

        /// <summary>
        /// Navigate is not awaited. The first view is pushed and set as Content before its first
        /// await, so only the fade-in continues after the constructor returns.
        /// </summary>
        public GenericPage(GenericPageContentView firstViewToLoad)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            Navigate(firstViewToLoad);
        }


        /// <summary>
        /// Pops the current view. If a view remains, it becomes Content again, and the fade to 1 is
        /// needed because Navigate left it at opacity 0. When the popped view was the last one,
        /// returning false lets the platform handle the press while Content still shows that view.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (this._contentNavigationStack.Count > 0)
            {
                this._contentNavigationStack.Pop();
                if (this._contentNavigationStack.Count > 0)
                {
                    var content = this._contentNavigationStack.Peek();
                    this.RefreshPageProperties(content);
                    this.Content.FadeTo(1, 500, Easing.SinIn);
                    return true;
                }
            }
            return false;
        }

        public void RefreshPageProperties(GenericPageContentView content)
        {
            Content = content;
            TopMenuLeftButtons = content.TopMenuLeftButtons;
            TopMenuRightButtons = content.TopMenuRightButtons;
            Title = content.Title;
            BottomMenuButtons = content.BottomMenuButtons;
            IsVisibleTopMenu = content.IsVisibleTopMenu;
            IsVisibleBottomMenu = content.IsVisibleBottomMenu;
        }

        /// <summary>
        /// When a view is already shown, it first fades that view to 0 in 200 ms. The lines after
        /// each await come back to the UI thread, where they set the page's content and title.
        /// </summary>
        public async Task Navigate(GenericPageContentView content)
        {
            if (_contentNavigationStack.Count > 0)
            {
                await this.Content.FadeTo(0, 200, Easing.SinOut);
                this._contentNavigationStack.Push(content);
                this.RefreshPageProperties(content);
                // Starting at 0 makes the new view fade in over 300 ms instead of appearing at
                // full opacity.
                this.Content.Opacity = 0;
                await this.Content.FadeTo(1, 300, Easing.SinIn);
            }
            else
            {
                this._contentNavigationStack.Push(content);
                this.RefreshPageProperties(content);
                this.Content.Opacity = 0;
                await this.Content.FadeTo(1, 300, Easing.SinIn);
                this.Title = content.Title;
            }
        }

        /// <summary>
        /// The page-level fades are started but not awaited, and they change the page's own
        /// opacity, separate from the content fades.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.FadeTo(1, 500, Easing.SinIn);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.FadeTo(0, 300, Easing.SinOut);
        }
    }
}
