namespace Connectors.Contracts
{
    public enum RemoteSessionTypes
    {
        DesktopSession = 1,
        CitrixPublishedApp,
        Desktop = DesktopSession,
        Application = CitrixPublishedApp,
        PublishedApp = CitrixPublishedApp
    }
}
