/*
 * Platform service (DependencyService) that follows the user's position for the car-park selection
 * screens.
 */
namespace CyviTec.Common.Services
{
    public interface ITrackingService
    {
    }
}
