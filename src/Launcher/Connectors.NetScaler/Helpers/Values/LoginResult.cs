/*
 * Holds the outcome of a login: whether it succeeded and whether another post is needed. For that
 * post it can also carry the endpoint and credential id, both null unless given, and no value can
 * change after construction.
 */
namespace Connectors.NetScaler.Helpers.Values
{
    public class LoginResult
    {
        public LoginResult(bool success, bool moreInfoNeeded, string postBackEndPoint = null, string icaCredentialId = null)
        {
            Success = success;
            MoreInfoNeeded = moreInfoNeeded;
            PostBackEndPoint = postBackEndPoint;
            IcaCredentialId = icaCredentialId;
        }

        public bool Success { get; }
        public bool MoreInfoNeeded { get; }
        public string PostBackEndPoint { get; }
        public string IcaCredentialId { get; }
    }
}
