namespace Connectors.StoreFront.Helpers.StoreFrontApi.Entities
{
    /// <summary>
    /// The Store Front HTTP header class.
    /// </summary>
    public class AuthHeader
    {
        /// <summary>
        /// Gets or sets the the Realm.
        /// </summary>
        /// <value>
        /// The Realm.
        /// </value>
        public string Realm { get; set; }

        /// <summary>
        /// Gets or sets the the ReqTokenTemplate.
        /// </summary>
        /// <value>
        /// The ReqTokenTemplate.
        /// </value>
        public string ReqTokenTemplate { get; set; }

        /// <summary>
        /// Gets or sets the the Location.
        /// </summary>
        /// <value>
        /// The Location.
        /// </value>
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the the ServiceRootHint.
        /// </summary>
        /// <value>
        /// The ServiceRootHint.
        /// </value>
        public string ServiceRootHint { get; set; }
    }
}
