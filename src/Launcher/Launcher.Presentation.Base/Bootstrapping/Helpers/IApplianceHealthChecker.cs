/*
 * Contract for a yes-or-no check of whether the appliance answers as healthy.
 */
using System.Threading.Tasks;

namespace Launcher.Presentation.Base.Bootstrapping.Helpers
{
    public interface IApplianceHealthChecker
    {
        Task<bool> CheckApplianceHealth();
    }
}
