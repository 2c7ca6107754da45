/*
 * Chooses the booking web page to show from the country passed in navigation and offers a back
 * command that returns to the previous page. NavigatedTo sets BookingWebViewUrl on each arrival,
 * so the URL always follows the latest parameters.
 */
using System.Windows.Input;
using CyviTec.Common.XForms.Classes;
using TalraNix.Core.Interfaces;
using TalraNix.Infrastructure.Classes;
using TalraNix.Communication.Classes;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;
using Microsoft.Practices.Unity;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Common.Constants;
using CyviTec.Common.Interfaces;
using CyviTec.Feedback.Views;
using CyviTec.Account.Views;

namespace CyviTec.ViewModels
{
    public class BookingPageViewModel : BaseViewModel, INavigated
    {
        string _bookingWebViewUrl;
        public string BookingWebViewUrl { get => _bookingWebViewUrl; set => SetField(ref _bookingWebViewUrl, value); }

        /// <summary>
        /// A new Command wrapping BackCommandExecute is built each time the property is read.
        /// </summary>
        public ICommand BackCommand => new Command(BackCommandExecute);

        public BookingPageViewModel(IUnityContainer container, IShellViewModel shellViewModel) : base(container, shellViewModel)
        {

        }

        void BackCommandExecute()
        {
            ShellViewModel.NavigateToPrevious();
        }

        public override void LoadData(NavigationParameters navigationParameters)
        {
        }

        public override void NavigatedTo(NavigationParameters navigationParameters)
        {
            // The key is checked first so the indexer is never read for a missing key. A value
            // that is not a string becomes null through "as" and, like any code other than "AU",
            // falls through to the else branch.
            if (navigationParameters.Parameters.ContainsKey("Country") && navigationParameters.Parameters["Country"] as string == "AU")
            {
                BookingWebViewUrl = "https://www.booking-at.example/parkplatzreservierung";
            }
            else
            {
                BookingWebViewUrl = "https://www.booking-de.example/parkplatzreservierung";
            }
        }
    }
}
