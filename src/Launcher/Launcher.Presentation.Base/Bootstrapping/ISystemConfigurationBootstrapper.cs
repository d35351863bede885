/*
 * Marker interface giving the system configuration step its own asynchronous bootstrapper type.
 */
using MideZa.Core.Bootstrapping;

namespace Launcher.Presentation.Base.Bootstrapping
{
    public interface ISystemConfigurationBootstrapper : IAsyncBootstrapper
    {
    }
}
