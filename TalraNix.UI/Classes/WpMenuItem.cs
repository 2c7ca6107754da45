/*
 * One entry of the menu held by MasterDetailPageExtended.WpMenuItems.
 */
namespace TalraNix.UI.Classes
{
    public class WpMenuItem
    {
    }
}
