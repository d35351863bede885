namespace Connectors.StoreFront.Helpers.StoreFrontApi.Entities
{
    /// <summary>
    /// Class contains data from ICA xml.
    /// </summary>
    public class ICAXmlData
    {
        /// <summary>
        /// Gets or sets the file content of the ICA.
        /// </summary>
        public string ICAContent { get; set; }

        /// <summary>
        /// Gets or sets the retry timeout.
        /// </summary>
        public int RetryTimeout { get; set; }

        /// <summary>
        /// Gets or sets the retry URL.
        /// </summary>
        public string RetryUrl { get; set; }

        /// <summary>
        /// Gets or sets the status of the ICA.
        /// </summary>
        public ICAStatus Status { get; set; } = ICAStatus.Unknown;
    }
}
