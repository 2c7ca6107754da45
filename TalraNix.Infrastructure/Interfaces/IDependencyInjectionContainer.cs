/*
 * Platform service (DependencyService) that hands out the app's Unity container, for code that is
 * not built by the container.
 */
using Microsoft.Practices.Unity;

namespace TalraNix.Infrastructure.Interfaces
{
    public interface IDependencyInjectionContainer
    {
        IUnityContainer Container { get; }
    }
}
