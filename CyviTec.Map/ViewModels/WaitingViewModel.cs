/*
 * Backs the waiting page. The constructor sets the base ParkingType and registers RandomFileNumber
 * as the IFileCaching type. It then sets up the shared map the same way as the details view model
 * and tells StateImage subscribers the sheet is Over. It calls Syncronise last, after the parking
 * type and map are in place.
 */
using Xamarin.Forms;
using TK.CustomMap;
using Xamarin.Essentials;
using System.Resources;
using CyviTec.Common;
using Xamarin.Forms.Maps;
using System.ComponentModel;
using CyviTec.Common.XForms.Map;
using CyviTec.Common.Services;
using CyviTec.Common.XForms.Enumeration;
using Microsoft.Practices.Unity;

namespace CyviTec.Map.ViewModels
{
    public class WaitingViewModel : ParkingSelectionBaseViewModel
    {

        #region SERVICES
        /// <summary>
        /// Resolved from DependencyService on every read rather than stored.
        /// </summary>
        public IMapboxService MapboxService => DependencyService.Get<IMapboxService>();
        public new ITrackingService TrackingService => base.TrackingService;
        #endregion

        #region LOCATIONS
        private Xamarin.Forms.Maps.Map map;
        #endregion

        #region SWITCH IMAGE
        public delegate void SwitchImage(StateSheetParking state);
        /// <summary>
        /// Static, so it is shared by all instances and separate from the event of the same name on
        /// DetailsViewModel.
        /// </summary>
        public static event SwitchImage StateImage;
        #endregion

        #region CONSTRUCTOR
        public WaitingViewModel() : base("WaitingView", "WaitingViewModel", "WaitingViewModel", "Balloon")
        {
            base.ParkingType = ConstantesParkingType.PARKING_TYPE_AERIEN;
            DependencyService.Get<TalraNix.Infrastructure.Interfaces.IDependencyInjectionContainer>().Container.
                RegisterType<IFileCaching, RandomFileNumber>();
            GetMap = DependencyService.Get<TalraNix.Map.IMapService>().GetMap(OperatingSystemMapsScheme.Waze);
            GetMap.ShowTraffic = false;
            GetMap.ShowZoomControls = false;
            GetMap.MapType = MapType.Street;
            GetMap.IsClusteringEnabled = true;
            GetMap.CenterOnUserPositionAfterCenterOnItemActions = false;
            GetMap.BindingContext = this;
            StateImage?.Invoke(StateSheetParking.Over);
            Syncronise();
        }
        #endregion
    }
}
