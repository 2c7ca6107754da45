/*
 * List view that runs a bound command whenever its selection changes, and keeps a cell separator
 * choice as a bindable property.
 */
namespace TalraNix.UI.CustomControls
{
    using System;
    using System.Linq.Expressions;
    using System.Windows.Input;
    using TalraNix.UI.Enums;
    using Xamarin.Forms;

    [Obsolete("USe Xamarin ListView instead")]
    public class ListViewExtended : ListView
    {
        public static readonly BindableProperty CellSeparatorProperty = BindableProperty.Create<ListViewExtended, CellSeparators>(p => p.CellSeparator, CellSeparators.None);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create<ListViewExtended, ICommand>(p => p.Command, null);

        /// <summary>
        /// Gets or sets a value indicating separatortype.
        /// </summary>
        public CellSeparators CellSeparator
        {
            get { return (CellSeparators)GetValue(CellSeparatorProperty); }
            set { SetValue(CellSeparatorProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public ListViewExtended()
            : base()
        {
            // Subscribing in the constructor makes every instance react to selection from the
            // moment it is created.
            this.ItemSelected += ListViewExtended_ItemSelected;
        }

        private void ListViewExtended_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The command always gets a null parameter and CanExecute is not consulted;
            // ItemSelected also fires when the selection is cleared, so the command must read
            // SelectedItem itself if it needs the row.
            if (this.Command != null)
                this.Command.Execute(null);
        }
    }
}
