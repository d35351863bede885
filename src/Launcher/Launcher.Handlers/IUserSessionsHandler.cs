/*
 * A launcher hub client that also exposes whether the hub connection is currently usable.
 */
using LoginPi.LoginEnterprise.Client.HubClient;

namespace Launcher.Handlers
{
    public interface IUserSessionsHandler : ILaunchersHubClient
    {
        bool LauncherHubConnectionIsValid { get; set; }
    }
}
