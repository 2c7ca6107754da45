/*
 * The map of the car-park selection screens, as IMapService gives it: the custom map with the
 * settings those screens turn off, read by the platform's renderer.
 */
using TalraNix.Map.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace TalraNix.Map
{
    public class MapControl : TKCustomMapExtended
    {
        public static readonly BindableProperty ShowTrafficProperty = BindableProperty.Create(nameof(ShowTraffic), typeof(bool), typeof(MapControl), true);
        public bool ShowTraffic
        {
            get { return (bool)GetValue(ShowTrafficProperty); }
            set { SetValue(ShowTrafficProperty, value); }
        }

        public static readonly BindableProperty ShowZoomControlsProperty = BindableProperty.Create(nameof(ShowZoomControls), typeof(bool), typeof(MapControl), true);
        public bool ShowZoomControls
        {
            get { return (bool)GetValue(ShowZoomControlsProperty); }
            set { SetValue(ShowZoomControlsProperty, value); }
        }

        /// <summary>
        /// Whether the map goes back to the user's position after it has centred on a car park.
        /// </summary>
        public static readonly BindableProperty CenterOnUserPositionAfterCenterOnItemActionsProperty = BindableProperty.Create(nameof(CenterOnUserPositionAfterCenterOnItemActions), typeof(bool), typeof(MapControl), true);
        public bool CenterOnUserPositionAfterCenterOnItemActions
        {
            get { return (bool)GetValue(CenterOnUserPositionAfterCenterOnItemActionsProperty); }
            set { SetValue(CenterOnUserPositionAfterCenterOnItemActionsProperty, value); }
        }

        public MapControl(MapSpan region) : base(region)
        {
        }
    }
}
