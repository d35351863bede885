/*
 * One entry from a store's resource list: its names, plus the launch and status URLs that
 * DownloadIcaFile resolves against the store.
 */
using Connectors.Contracts;

namespace Connectors.NetScaler.Helpers.Values
{
    public class IcaResource
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string LaunchUrl { get; set; }
        public string LaunchStatusUrl { get; set; }
        public bool IsDesktop { get; set; }

        /// <summary>
        /// Any resource not flagged as a desktop is treated as a published application.
        /// </summary>
        public RemoteSessionTypes RemoteSessionType => IsDesktop ? RemoteSessionTypes.DesktopSession : RemoteSessionTypes.CitrixPublishedApp;
    }
}
