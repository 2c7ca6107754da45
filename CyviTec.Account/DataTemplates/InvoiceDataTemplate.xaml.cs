/*
 * Shows one invoice as a content view; its constructor loads the paired XAML layout when it is
 * created.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyviTec.Account.DataTemplates
{
    public partial class InvoiceDataTemplate : ContentView
    {
        public InvoiceDataTemplate()
        {
            InitializeComponent();
        }
    }
}
