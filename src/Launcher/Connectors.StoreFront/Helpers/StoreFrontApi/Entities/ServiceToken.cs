namespace Connectors.StoreFront.Helpers.StoreFrontApi.Entities
{
    /// <summary>
    /// Class contains service name and token received from service.
    /// </summary>
    public class ServiceToken
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceToken"/> class.
        /// </summary>
        /// <param name="service">Service name.</param>
        /// <param name="token">Token data.</param>
        public ServiceToken(string service, string token)
        {
            // Both values are stored as given, with no null checks. The properties are get-only,
            // so the service and token pairing cannot change after construction.
            this.Service = service;
            this.Token = token;
        }

        /// <summary>
        /// Gets name of service from which was received token data.
        /// </summary>
        public string Service { get; }

        /// <summary>
        /// Gets token data.
        /// </summary>
        public string Token { get; }
    }
}
