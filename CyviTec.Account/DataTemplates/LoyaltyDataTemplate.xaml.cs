/*
 * Shows one loyalty entry as a content view; its constructor loads the paired XAML layout when it
 * is created.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyviTec.Account.DataTemplates
{
    public partial class LoyaltyDataTemplate : ContentView
    {
        public LoyaltyDataTemplate()
        {
            InitializeComponent();
        }
    }
}
