/*
 * Marks the assembly that embeds the shared data files, such as the fallback car-park list
 * CyviTec.Common.JsonData.ParkingDetailsList.json.
 */
namespace CyviTec.Common.Constants
{
    public static class ModuleConstants
    {
    }
}
