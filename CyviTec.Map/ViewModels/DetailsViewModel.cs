/*
 * Backs the car-park details page by setting up the shared map, holding the selected Parking and
 * driving the popup for choosing a GPS app. The view subscribes to ShowGpsChooseAppEvent and
 * HideGpsChooseAppEvent, which the open and close commands raise. OpenGpsAppCommand passes Parking
 * and the chosen app to MainPageViewModel.OpenGpsApp and then raises the hide event as well.
 * Parking is set only by LoadData, so the command passes null unless LoadData has received a
 * ParkingsSelected entry.
 */
using System;
using CyviTec.Common;
using CyviTec.Common.Services;
using CyviTec.Common.XForms.Enumeration;
using CyviTec.Common.XForms.Map;
using CyviTec.DataTransferObjects;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Map.Views;
using Microsoft.Practices.Unity;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace CyviTec.Map.ViewModels
{
    public class DetailsViewModel : ParkingSelectionBaseViewModel
    {
        public event EventHandler DetailsNavigationRequest;

        /// <summary>
        /// Makes the base class's tracking service public; the new modifier hides the inherited
        /// member but returns the same instance.
        /// </summary>
        public new ITrackingService TrackingService { get => base.TrackingService; }

        private bool _isLoadingDetailParking;

        public bool IsLoadingDetailParking
        {
            get { return _isLoadingDetailParking; }
            // Raises PropertyChanged on every set, even when the value has not changed, so
            // bindings refresh each time.
            set
            {
                _isLoadingDetailParking = value;
                RaisePropertyChanged();
            }
        }

        public DetailsViewModel() : base("DetailsView", "DetailsViewModel", "DetailsViewModel", "Details")
        {
            // Registers RandomFileNumber as the IFileCaching type in the shared Unity container
            // each time a DetailsViewModel is constructed.
            DependencyService.Get<TalraNix.Infrastructure.Interfaces.IDependencyInjectionContainer>().Container.
                RegisterType<IFileCaching, RandomFileNumber>();
            // Takes a map from the map service and makes it a clustered street map with no traffic
            // layer or zoom controls, bound to this view model.
            GetMap = DependencyService.Get<TalraNix.Map.IMapService>().GetMap(OperatingSystemMapsScheme.Waze);
            GetMap.ShowTraffic = false;
            GetMap.ShowZoomControls = false;
            GetMap.MapType = MapType.Street;
            GetMap.IsClusteringEnabled = true;
            GetMap.CenterOnUserPositionAfterCenterOnItemActions = false;
            GetMap.BindingContext = this;
            OpenGpsChooseAppPopupCommand = new Command(OpenGpsChooseAppPopupCommandAction);
            CloseGpsChooseAppPopupCommand = new Command(CloseGpsChooseAppPopupCommandAction);

            // Tells subscribers of the static StateImage event that the sheet is Full; with no
            // subscriber, nothing happens.
            StateImage?.Invoke(StateSheetParking.Full);
        }

        public event EventHandler ShowGpsChooseAppEvent;

        public Command OpenGpsChooseAppPopupCommand { get; set; }
        
        public Command CloseGpsChooseAppPopupCommand { get; set; }

        private void OpenGpsChooseAppPopupCommandAction()
        {
            ShowGpsChooseAppEvent?.Invoke(this, new EventArgs());
        }

        public event EventHandler HideGpsChooseAppEvent;

        private void CloseGpsChooseAppPopupCommandAction()
        {
            HideGpsChooseAppEvent?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// The car park the page shows, as the favourites list sends it.
        /// </summary>
        public Parking Parking { get; private set; }

        /// <summary>
        /// Moves the selected car park out of the parameters, so a later call with the same
        /// parameters leaves Parking unchanged; a value that is not a Parking sets Parking to null
        /// through the as cast.
        /// </summary>
        public override void LoadData(TalraNix.Infrastructure.Classes.NavigationParameters navigationParameters)
        {
            if (navigationParameters.Parameters.ContainsKey("ParkingsSelected"))
            {
                Parking = navigationParameters.Parameters["ParkingsSelected"] as Parking;
                navigationParameters.Parameters.Remove("ParkingsSelected");
            }
        }

        /// <summary>
        /// The getter builds a new Command on each read; its parameter is the map app the user
        /// picked in the popup.
        /// </summary>
        public Command OpenGpsAppCommand => new Command<OperatingSystemMapsScheme>(application =>
        {
            MainPageViewModel.OpenGpsApp(Parking, application);
            HideGpsChooseAppEvent?.Invoke(this, new EventArgs());
        });

        #region SWITCH IMAGE
        public delegate void SwitchImage(StateSheetParking state);

        /// <summary>
        /// Static, so subscribers hear state changes raised by any instance rather than by one
        /// page's view model.
        /// </summary>
        public static event SwitchImage StateImage;
        #endregion
    }
}
