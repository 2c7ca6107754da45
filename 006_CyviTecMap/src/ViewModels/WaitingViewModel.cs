using Xamarin.Forms;
using TK.CustomMap;
using Xamarin.Essentials;
using TK.CustomMap.Api.Google;
using TK.CustomMap.Models;
using Polyline = TK.CustomMap.Polyline;
using System.Resources;
using CyviTec.Common;
using TalraNix.Infrastructure.Constants;
using Xamarin.Forms.Maps;
using CyviTec.DataTransferObjects.Servicio;
using System.ComponentModel;
using CyviTec.DataTransferObjects.Parking;
using CyviTec.DataTransferObjects.FavoritesOptions;
using CyviTec.Common.Classes;
using CyviTec.Common.XForms.Map.Pins;
using CyviTec.Common.XForms.Map;
using CyviTec.Common.Services;
using TalraNix.Services.Classes;
using CyviTec.DataTransferObjects.Mapping;
using CyviTec.Common.XForms.Utils;
using CyviTec.DataTransferObjects.Mapbox;
using CyviTec.Common.XForms.Map.Pins.Concrete;
using CyviTec.Common.XForms.Enumeration;

namespace CyviTec.Map.ViewModels
{
    public class WaitingViewModel : ParkingSelectionBaseViewModel
    {

        #region SERVICES
        public IMapboxService MapboxService => DependencyService.Get<IMapboxService>() ?? null;
        public new ITrackingService TrackingService => base.TrackingService ?? null;
        #endregion

        #region LOCATIONS
        private Xamarin.Forms.Maps.Map map;
        #endregion

        #region SWITCH IMAGE
        public delegate void SwitchImage(StateSheetParking state);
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
