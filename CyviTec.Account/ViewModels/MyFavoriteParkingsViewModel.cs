/*
 * Shows the favorite parkings kept in the FavoriteParkingsList application property and lets the
 * user remove them. LoadData resolves a parking data manager, which LoadFavoriteParkingList needs
 * to be present, loads the list and sets the top-right label, then after a short delay may open a
 * card popup on first connection. The Modify command toggles a delete mode, checking the token
 * first and offering a login that redirects back here when it is not valid. Deleting calls the
 * account service and then updates the bound list, the application property and the persisted
 * copy.
 */
using CyviTec.Account.Views;
using CyviTec.Common.Helpers;
using CyviTec.Common.XForms.Classes;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Operations.Account;
using CyviTec.Operations.IxrevoApi;
using TalraNix.Communication.Classes;
using TalraNix.Core.Classes;
using TalraNix.Infrastructure.Classes;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.Account.ViewModels
{
    public class MyFavoriteParkingsViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved in LoadData; in this class it is only tested for null, and
        /// LoadFavoriteParkingList does nothing while it is null.
        /// </summary>
        private DataManager<IList<Parking>> _parkingManager;

        private ObservableCollection<Parking> _myFavoriteParkings;
        public ObservableCollection<Parking> MyFavoriteParkings
        {
            get { return _myFavoriteParkings; }
            set { SetField(ref _myFavoriteParkings, value); }
        }

        /// <summary>
        /// True while delete mode is on; ModifyCommandExecute switches it together with
        /// TopRightText.
        /// </summary>
        private bool _showDeleteButton;
        public bool ShowDeleteButton
        {
            get { return _showDeleteButton; }
            set { SetField(ref _showDeleteButton, value); }
        }


        private string _topRightText;
        public string TopRightText
        {
            get { return _topRightText; }
            set { SetField(ref _topRightText, value); }
        }

        /// <summary>
        /// Cleared when the stored list is missing or empty, or when the last item is deleted.
        /// </summary>
        private bool _hasFavoriteParkings;
        public bool HasFavoriteParkings
        {
            get { return _hasFavoriteParkings; }
            set { SetField(ref _hasFavoriteParkings, value); }
        }
        
        /// <summary>
        /// Commands are created on each read; DeleteFavoriteParkingCommand receives the parking to
        /// remove as its parameter.
        /// </summary>
        public ICommand BackCommand => new Command(BackCommandExecute);
        public ICommand ModifyCommand => new Command(ModifyCommandExecute);
        public ICommand DeleteFavoriteParkingCommand => new Command<Parking>(DeleteFavoriteParkingCommandExecute);

        public MyFavoriteParkingsViewModel(Microsoft.Practices.Unity.IUnityContainer container, TalraNix.Infrastructure.Interfaces.IShellViewModel shellViewModel) : base(container, shellViewModel)
        {
        }

        /// <summary>
        /// async void: runs after a 750 ms delay without LoadData waiting, and opens the popup only
        /// when the persisted FirstConnection value is true, passing a login redirect back to
        /// favorites.
        /// </summary>
        private async void ShowPopupPCard()
        {
            await Task.Delay(750);

            var np = new NavigationParameters();
            np.Parameters.Add("LoginRedirectKey", "RedirectToFavoriteParkings");

            bool? firstConnection = await ShellViewModel.LoadPersistentPropertyAsync<bool?>("FirstConnection", true);
            if (firstConnection != null && (bool) firstConnection)
                ShellViewModel.NavigateToPage(typeof(Common.XForms.Views.PCardPopup), true, np, false);
        }

        private async Task SetUIText()
        {
            TopRightText = await TranslatorManager.GetTranslation("modify");
        }

        /// <summary>
        /// Back goes to the root page rather than the previous one.
        /// </summary>
        private void BackCommandExecute()
        {
            ShellViewModel.NavigateToRoot();
        }

        private async void ModifyCommandExecute()
        {
            // When delete mode is on, pressing the button leaves it and restores the modify label
            // without any server call.
            if (ShowDeleteButton)
            {
                
                ShowDeleteButton = false;
                TopRightText = await TranslatorManager.GetTranslation("modify");
            }
            else
            {
                await CallAuthorizedService(async () =>
                {
                    // Entering delete mode requires the user token to pass TestTokenIsValid;
                    // otherwise a dialog offers the login page with a redirect key pointing back
                    // here.
                    if (await IxrevoApiOperations.TestTokenIsValid(ShellViewModel.GetUserToken()))
                    {
                        ShowDeleteButton = true;
                        TopRightText = await TranslatorManager.GetTranslation("validate");
                    }
                    else
                    {
                        string warningTitle = await TranslatorManager.GetTranslation("Warning");
                        string needLoggedMessage = await TranslatorManager.GetTranslation("needLogged");
                        string later = await TranslatorManager.GetTranslation("later");

                        await ShellViewModel.ShowOkCancelDialog(warningTitle, needLoggedMessage, "Ok", later, () =>
                        {
                            var np = new NavigationParameters();
                            np.Parameters.Add("LoginRedirectKey", "RedirectToFavoriteParkings");
                            ShellViewModel.NavigateToModulePage("CyviTec.Account.Views.LoginPage, CyviTec.Account", false, np, true);
                        });
                    }

                });
            }
        }

        /// <summary>
        /// Ignored while the shell is busy; the CallAuthorizedService call is started without being
        /// awaited.
        /// </summary>
        private void DeleteFavoriteParkingCommandExecute(Parking selectedParking)
        {
            if (ShellViewModel.IsBusy)
                return;

            CallAuthorizedService(async () =>
            {
                // The server removal runs first, so if it throws the bound list, the application
                // property and the stored copy are left unchanged. AccountNumberKey is read with
                // ToString, and idField must parse as an integer.
                await AccountOperations.RemoveFavoriteParking(ShellViewModel.GetApplicationProperty("AccountNumberKey").ToString(), int.Parse(selectedParking.idField));
                MyFavoriteParkings.Remove(selectedParking);
                // The collection is written back both to the application property and to
                // persistent storage so the removal is kept in both.
                ShellViewModel.SetApplicationProperty("FavoriteParkingsList", MyFavoriteParkings);
                await ShellViewModel.SavePersistentPropertyAsync("FavoriteParkingsList", MyFavoriteParkings);

                if (MyFavoriteParkings.Count == 0)
                    HasFavoriteParkings = false;
            });
        }

        /// <summary>
        /// Binds the stored collection directly, so MyFavoriteParkings and the application property
        /// are the same instance; when it is null or empty only HasFavoriteParkings is cleared.
        /// </summary>
        public void LoadFavoriteParkingList()
        {
            if (_parkingManager != null)
            {
                ObservableCollection<Parking> listParking = ShellViewModel.GetApplicationProperty("FavoriteParkingsList") as ObservableCollection<Parking>;
                if(listParking != null && listParking.Count > 0)
                {
                    HasFavoriteParkings = true;
                    MyFavoriteParkings = listParking;
                    return;
                }
                HasFavoriteParkings = false;
            }
        }

        /// <summary>
        /// Opens the map details page with the chosen parking under the ParkingsSelected key.
        /// </summary>
        public void NavigateToDetailParking(Parking selectedParking)
        {
            var np = new NavigationParameters();
            np.Parameters.Add("ParkingsSelected", selectedParking);

            ShellViewModel.NavigateToModulePage("CyviTec.Map.Views.DetailsView, CyviTec.Map", false, np, true);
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

        /// <summary>
        /// async void: the resolve must come before LoadFavoriteParkingList, and the popup check is
        /// started last without being awaited.
        /// </summary>
        public override async void LoadData(NavigationParameters navigationParameters)
        {
            _parkingManager = Container.Resolve<DataManager<IList<Parking>>>();
            LoadFavoriteParkingList();
            await SetUIText();

            ShowPopupPCard();
        }
    }
}
