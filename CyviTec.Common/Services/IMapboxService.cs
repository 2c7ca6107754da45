/*
 * Platform service (DependencyService) for the map tiles of the car-park selection screens.
 */
namespace CyviTec.Common.Services
{
    public interface IMapboxService
    {
    }
}
