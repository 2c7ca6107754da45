/*
 * The navigation apps of the phone that can take the user to a car park.
 */
namespace CyviTec.Common.XForms.Enumeration
{
    public enum OperatingSystemMapsScheme
    {
        Waze,
        GoogleMaps,
        AppleMaps
    }
}
