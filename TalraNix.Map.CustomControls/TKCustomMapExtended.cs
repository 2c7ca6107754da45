/*
 * Gives the base map five extra settings that pages can set in XAML or through data binding. Each
 * value lives in the bindable property system behind a static field, and the wrapper property only
 * reads and writes that store.
 */
using Xamarin.Forms.Maps;
using Xamarin.Forms;
using TK.CustomMap;
using TK.CustomMap.Overlays;

namespace TalraNix.Map.CustomControls
{
    public class TKCustomMapExtended : TKCustomMap
    {
        /// <summary>
        /// Until a binding sets it, the default is a Position at latitude 0 and longitude 0.
        /// </summary>
        public static readonly BindableProperty CurrentUserPositionProperty = BindableProperty.Create(nameof(CurrentUserPosition), typeof(Position), typeof(TKCustomMapExtended), default(Position));
        public Position CurrentUserPosition
        {
            set { SetValue(CurrentUserPositionProperty, value); }
            get { return (Position)GetValue(CurrentUserPositionProperty); }
        }

        public static readonly BindableProperty IsClusteringEnabledProperty = BindableProperty.Create(nameof(IsClusteringEnabled), typeof(bool), typeof(TKCustomMapExtended), false);
        public bool IsClusteringEnabled
        {
            set { SetValue(IsClusteringEnabledProperty, value); }
            get { return (bool)GetValue(IsClusteringEnabledProperty); }
        }

        /// <summary>
        /// Defaults to true, so the compass shows unless a page turns it off.
        /// </summary>
        public static readonly BindableProperty ShowCompasProperty = BindableProperty.Create(nameof(ShowCompas), typeof(bool), typeof(TKCustomMapExtended), true);
        public bool ShowCompas
        {
            set { SetValue(ShowCompasProperty, value); }
            get { return (bool)GetValue(ShowCompasProperty); }
        }

        /// <summary>
        /// The name is a negative, so true stops recentring and the default false keeps it.
        /// </summary>
        public static readonly BindableProperty MustNotCenterOnPinClickProperty = BindableProperty.Create(nameof(MustNotCenterOnPinClick), typeof(bool), typeof(TKCustomMapExtended), false);
        public bool MustNotCenterOnPinClick
        {
            set { SetValue(MustNotCenterOnPinClickProperty, value); }
            get { return (bool)GetValue(MustNotCenterOnPinClickProperty); }
        }

        /// <summary>
        /// Cluster label text is white unless a page sets another colour.
        /// </summary>
        public static readonly BindableProperty ClusterTextColorProperty = BindableProperty.Create(nameof(ClusterTextColor), typeof(Color), typeof(TKCustomMapExtended), Color.White);
        public Color ClusterTextColor
        {
            set { SetValue(ClusterTextColorProperty, value); }
            get { return (Color)GetValue(ClusterTextColorProperty); }
        }

        /// <summary>
        /// The initial region goes straight to the base constructor, and with no parameterless
        /// constructor every instance needs a MapSpan.
        /// </summary>
        public TKCustomMapExtended(MapSpan region) : base(region)
        {

        }
    }
}
