/*
 * How far the sheet of a car-park selection screen is open: fully, or over the map.
 */
namespace CyviTec.Common.XForms.Enumeration
{
    public enum StateSheetParking
    {
        Full,
        Over
    }
}
