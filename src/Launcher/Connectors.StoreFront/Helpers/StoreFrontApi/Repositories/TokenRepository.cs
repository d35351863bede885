using System;
using System.Collections.Generic;
using Connectors.StoreFront.Helpers.StoreFrontApi.Entities;
using Connectors.StoreFront.Helpers.StoreFrontApi.Repositories.Interfaces;

namespace Connectors.StoreFront.Helpers.StoreFrontApi.Repositories
{
    /// <summary>
    /// Tokens are keyed by their Service, ignoring case. A new token for the same service replaces
    /// the old one.
    /// </summary>
    public class TokenRepository : ITokenRepository, IStringRepository
    {
        private readonly Dictionary<string, ServiceToken> _tokens;

        public TokenRepository()
        {
            _tokens = new Dictionary<string, ServiceToken>(StringComparer.InvariantCultureIgnoreCase);
        }

        public void Add(ServiceToken value) =>
            _tokens[value.Service] = value;

        /// <summary>
        /// Returns null for an unknown service, so callers can carry on without a token.
        /// </summary>
        public string GetValue(string id)
        {
            if (!_tokens.TryGetValue(id, out var token))
            {
                return null;
            }

            return token.Token;
        }
    }
}
