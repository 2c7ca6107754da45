/*
 * Backs the screen for editing a saved car location. The location arrives as the "CarLocation"
 * navigation parameter in NavigatedTo, which also turns on the pictogram and spot-number flags
 * when those fields hold text. The found-my-car command clears the stored location and returns to
 * the previous page with a "FindMyCarLocation" flag. The change command sends the current location
 * to MainPage, marked "FromEditCarLocation". LoadData, NavigatedFrom and the three exception
 * handlers do nothing.
 */
using CyviTec.DataTransferObjects.DTO;
using CyviTec.SaveLocation.Views;
using Microsoft.Practices.Unity;
using TalraNix.Communication.Classes;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace CyviTec.SaveLocation.ViewModels
{
    public class EditCarLocationPageViewModel : BaseViewModel, INavigated
    {
        /// <summary>
        /// Holds the location shown on the page; it stays an empty CarLocation until NavigatedTo
        /// replaces it.
        /// </summary>
        private CarLocation _carLoc;
        public CarLocation CarLoc
        {
            get
            {
                return _carLoc;
            }
            set
            {
                SetField(ref _carLoc, value);
            }
        }

        bool _showPicto;
        public bool ShowPicto
        {
            get
            {
                return _showPicto;
            }
            set
            {
                SetField(ref _showPicto, value);
            }
        }

        bool _showSpotNumber;
        public bool ShowSpotNumber
        {
            get
            {
                return _showSpotNumber;
            }
            set
            {
                SetField(ref _showSpotNumber, value);
            }
        }

        /// <summary>
        /// Each read of these properties builds a new Command instance.
        /// </summary>
        public ICommand BackCommand => new Command(BackCommandExecute);
        public ICommand FoundMyCarCommand => new Command(FoundMyCarCommandExecute);
        public ICommand ChangeCarLocationCommand => new Command(ChangeCarLocationCommandExecute);

        public EditCarLocationPageViewModel(IUnityContainer container, IShellViewModel shellViewModel) : base(container, shellViewModel)
        {
            // Gives bindings a non-null object before NavigatedTo supplies the real location.
            CarLoc = new CarLocation();
        }

        public override void LoadData(NavigationParameters navigationParameters)
        {

        }

        public void NavigatedTo(NavigationParameters navigationParameters)
        {
            if (navigationParameters.Parameters.ContainsKey("CarLocation"))
            {
                CarLoc = navigationParameters.Parameters["CarLocation"] as CarLocation;
                // The flags are only ever set to true here, for example a pictogram of "" leaves
                // ShowPicto unchanged.
                if(!string.IsNullOrEmpty(CarLoc.Pictogram))
                {
                    ShowPicto = true;
                }
                if(!string.IsNullOrEmpty(CarLoc.NumSpot))
                {
                    ShowSpotNumber = true;
                }
            }
        }

        public void NavigatedFrom()
        {

        }

        void BackCommandExecute()
        {
            ShellViewModel.NavigateToPrevious(false, null, true);
        }

        void FoundMyCarCommandExecute()
        {
            // Both the application property and the persistent property under the same key are
            // cleared so that neither store keeps the found car's location.
            ShellViewModel.SetApplicationProperty("CarLocation", null);
            // The returned task is not awaited, so navigation goes ahead without waiting for the
            // save.
            ShellViewModel.SavePersistentPropertyAsync("CarLocation", null);

            NavigationParameters param  = new NavigationParameters();
            // The flag travels to the previous page as a navigation parameter.
            param.Parameters.Add("FindMyCarLocation", true);

            ShellViewModel.NavigateToPrevious(false, param, true);
        }

        void ChangeCarLocationCommandExecute()
        {
            NavigationParameters param = new NavigationParameters();
            param.Parameters.Add("FromEditCarLocation", true);
            // Passes the same CarLocation object on, so MainPage receives the location currently
            // shown.
            param.Parameters.Add("CarLocation", CarLoc);
            ShellViewModel.NavigateToPage(typeof(Views.MainPage), false, param, true);
        }

        public override void ActionNoConnexionException()
        {

        }

        public override void ActionServiceException(ServiceException ex)
        {

        }

        public override void ActionUnHandledException(Exception ex)
        {

        }
    }
}
