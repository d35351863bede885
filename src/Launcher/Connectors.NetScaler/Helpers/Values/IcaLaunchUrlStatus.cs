/*
 * Holds the launch status text that DownloadIcaFile compares with success.
 */
namespace Connectors.NetScaler.Helpers.Values
{
    public class IcaLaunchUrlStatus
    {
        public string Status { get; set; }
    }
}
