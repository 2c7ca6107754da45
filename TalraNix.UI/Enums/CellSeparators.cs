/*
 * The separator drawn between the cells of a ListViewExtended.
 */
namespace TalraNix.UI.Enums
{
    public enum CellSeparators
    {
        None
    }
}
