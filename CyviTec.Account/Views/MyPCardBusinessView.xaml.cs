/*
 * Content view whose invoice list never keeps a selection: each selection is cleared at once, so
 * the rows act as display only.
 */
using CyviTec.DataTransferObjects.DTO;
using Xamarin.Forms;

namespace CyviTec.Account.Views
{
    public partial class MyPCardBusinessView : ContentView
    {
        public MyPCardBusinessView()
        {
            InitializeComponent();
            InvoicesList.ItemSelected += InvoicesList_ItemSelected;
        }


        private void InvoicesList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }
    }
}
