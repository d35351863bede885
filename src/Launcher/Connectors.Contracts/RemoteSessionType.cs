/*
 * Kinds of remote session a connector can detect; numbering starts at 1, so the second member is
 * 2.
 */
namespace Connectors.Contracts
{
    public enum RemoteSessionTypes
    {
        DesktopSession = 1,
        CitrixPublishedApp
    }
}
