/*
 * Where the map is in loading its car-park pins.
 */
namespace CyviTec.Common.Enums
{
    public enum LoadPinsState
    {
        None,
        Launched,
        AddingNew,
        Loaded
    }
}
