/*
 * Shows transaction and loyalty lists whose selection is cleared right after each tap, so rows act
 * as display-only entries.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyviTec.Account.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyPCardPrivateView : ContentView
    {
        public MyPCardPrivateView()
        {
            InitializeComponent();

            TransactionsList.ItemSelected += TransactionsList_ItemSelected;
            LoyaltiesList.ItemSelected += LoyaltiesList_ItemSelected;
        }

        /// <summary>
        /// Clearing the selection raises ItemSelected again with a null item, and this handler then
        /// just sets null again.
        /// </summary>
        private void LoyaltiesList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        private void TransactionsList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }
    }
}
