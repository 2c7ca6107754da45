/*
 * Platform service that tells whether the network can be reached; each platform head registers
 * its implementation with the DependencyService.
 */
namespace TalraNix.UI.Services
{
    public interface IConnectivityService
    {
        bool IsConnected();
    }
}
