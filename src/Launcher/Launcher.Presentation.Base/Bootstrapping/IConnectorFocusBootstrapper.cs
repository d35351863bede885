/*
 * Contract for a synchronous bootstrap step with a single parameterless Bootstrap call.
 */
namespace Launcher.Presentation.Base.Bootstrapping
{
    public interface IConnectorFocusBootstrapper
    {
        void Bootstrap();
    }
}
