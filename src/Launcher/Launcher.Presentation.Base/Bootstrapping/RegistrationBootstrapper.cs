/*
 * Wraps launcher registration as a bootstrap step. Bootstrap just awaits RegisterLauncher, so any
 * exception from it propagates to LauncherBootstrapper, which logs it and retries the whole
 * start-up sequence.
 */
using System;
using System.Threading.Tasks;
using Launcher.Services;
using MideZa.Core.Bootstrapping;

namespace Launcher.Presentation.Base.Bootstrapping
{
    public class RegistrationBootstrapper : IRegistrationBootstrapper
    {
        private readonly IRegistrationService _registrationService;

        public RegistrationBootstrapper(IRegistrationService registrationService)
        {
            _registrationService = registrationService ?? throw new ArgumentNullException(nameof(registrationService));
        }

        public async Task Bootstrap()
        {
            await _registrationService.RegisterLauncher();
        }
    }
}
