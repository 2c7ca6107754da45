/*
 * How a page opens its search panel: a new search (car parks by distance first) or the panel with
 * the results it already holds.
 */
namespace CyviTec.Common.Enums
{
    public enum SearchState
    {
        TypeSearch,
        TypeSearchWithResult
    }
}
