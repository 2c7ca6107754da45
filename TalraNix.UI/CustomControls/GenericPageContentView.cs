/*
 * A view that a GenericPage shows one at a time. It carries the title, menu buttons and menu
 * visibility that GenericPage copies onto itself when the view becomes current.
 */
namespace TalraNix.UI.CustomControls
{
    using System.Collections;
    using Xamarin.Forms;

    public class GenericPageContentView : ContentView
    {
        #region BINDABLE PROPERTIES

        /// <summary>
        /// Copied into the page's Title by plain assignment, not by binding, so a change made while
        /// this view is current reaches the page only on the next Navigate or back press that makes
        /// it current again.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(GenericPageContentView));
        public string Title
        {
            get { return (string)this.GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Unset, it is null, and GenericPage then sets its own TopMenuLeftButtons to null; the
        /// same collection reference is handed over, not its items one by one.
        /// </summary>
        public static readonly BindableProperty TopMenuLeftButtonsProperty = BindableProperty.Create(nameof(TopMenuLeftButtons), typeof(IEnumerable), typeof(GenericPageContentView));
        public IEnumerable TopMenuLeftButtons
        {
            get { return (IEnumerable)this.GetValue(TopMenuLeftButtonsProperty); }
            set { SetValue(TopMenuLeftButtonsProperty, value); }
        }

        public static readonly BindableProperty TopMenuRightButtonsProperty = BindableProperty.Create(nameof(TopMenuRightButtons), typeof(IEnumerable), typeof(GenericPageContentView));
        public IEnumerable TopMenuRightButtons
        {
            get { return (IEnumerable)this.GetValue(TopMenuRightButtonsProperty); }
            set { SetValue(TopMenuRightButtonsProperty, value); }
        }

        public static readonly BindableProperty BottomMenuButtonsProperty = BindableProperty.Create(nameof(BottomMenuButtons), typeof(IEnumerable), typeof(GenericPageContentView));
        public IEnumerable BottomMenuButtons
        {
            get { return (IEnumerable)this.GetValue(BottomMenuButtonsProperty); }
            set { SetValue(BottomMenuButtonsProperty, value); }
        }

        /// <summary>
        /// Defaults to true, as on GenericPage, so a view that never sets it passes true to the
        /// page; the same holds for IsVisibleBottomMenu below.
        /// </summary>
        public static readonly BindableProperty IsVisibleTopMenuProperty = BindableProperty.Create(nameof(IsVisibleTopMenu), typeof(bool), typeof(GenericPageContentView), true);
        public bool IsVisibleTopMenu
        {
            get { return (bool)this.GetValue(IsVisibleTopMenuProperty); }
            set { SetValue(IsVisibleTopMenuProperty, value); }
        }

        public static readonly BindableProperty IsVisibleBottomMenuProperty = BindableProperty.Create(nameof(IsVisibleBottomMenu), typeof(bool), typeof(GenericPageContentView), true);
        public bool IsVisibleBottomMenu
        {
            get { return (bool)this.GetValue(IsVisibleBottomMenuProperty); }
            set { SetValue(IsVisibleBottomMenuProperty, value); }
        }
        #endregion
    }
}
