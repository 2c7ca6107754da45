using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;

namespace CyviTec.Account.Views
{
    public partial class LoginPage : ContentPage, IView
    {
    }
}
