/*
 * How the map screens name the files they cache; registered in the container.
 */
namespace CyviTec.Common.XForms.Map
{
    public interface IFileCaching
    {
    }
}
