/*
 * Cluster item contract that also carries the source map pin and the icon to draw for it.
 */
using Android.Gms.Maps.Model;
using Com.Google.Maps.Android.Clustering;
using TK.CustomMap;

namespace TalraNix.Map.Android.Interfaces
{
    public interface IClusterItemExtended : IClusterItem
    {
        TKCustomMapPin TKCustomMapPin { get; set; }
        BitmapDescriptor Icon { get; set; }
    }
}
