using CyviTec.DataTransferObjects.DTO;
using Xamarin.Forms;

namespace CyviTec.Account.Views
{
    public partial class MyPCardBusinessView : ContentView
    {
        public MyPCardBusinessView()
        {
            InitializeComponent();
            InvoicesList.ItemSelected += TransactionsList_ItemSelected;
        }


        private void TransactionsList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }
    }
}
