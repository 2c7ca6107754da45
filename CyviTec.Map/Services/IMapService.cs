/*
 * Platform service (DependencyService) that gives the car-park selection screens their own map, whose
 * directions open in the navigation app the scheme names.
 */
using CyviTec.Common.XForms.Enumeration;

namespace TalraNix.Map
{
    public interface IMapService
    {
        MapControl GetMap(OperatingSystemMapsScheme scheme);
    }
}
