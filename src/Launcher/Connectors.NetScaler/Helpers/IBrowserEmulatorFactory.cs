/*
 * Contract for making one browser emulator per target address and credentials.
 */
using Connectors.Contracts.Settings;

namespace Connectors.NetScaler.Helpers
{
    public interface IBrowserEmulatorFactory
    {
        IBrowserEmulator Create(string target, ICredentials credentials);
    }
}
