/*
 * Holds the media-type strings sent as Content-Type or Accept values in StoreFront HTTP calls.
 * AppRequestToken is the default content type of IWebHelper.SendRequestPost.
 */
namespace Connectors.StoreFront.Helpers.StoreFrontApi.Helpers
{
    public static class ContentType
    {
        public const string AppLaunchParams = "application/vnd.citrix.launchparams+xml";
        public const string AppRequestToken = "application/vnd.citrix.requesttoken+xml";
        /// <summary>
        /// Standard HTML form encoding, unlike the vendor-specific XML types around it.
        /// </summary>
        public const string AppForm = "application/x-www-form-urlencoded";
        public const string AppAuthResponse = "application/vnd.citrix.authenticateresponse-1+xml";
        public const string AppRequestTokenResponse = "application/vnd.citrix.requesttokenresponse+xml";
        public const string AppLaunchData = "application/vnd.citrix.launchdata+xml";
        public const string AppResources = "application/vnd.citrix.resources+xml";
    }
}
