/*
 * Platform analytics service (DependencyService): logs that a screen was shown.
 */
namespace CyviTec.Common.Services
{
    public interface IFireBaseAnalyticsService
    {
        void RegisterScreen(string screenName, string screenClass);
    }
}
