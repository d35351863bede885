/*
 * Holds the credential field ids and the postback route read from a login page. The constructor
 * throws ArgumentException for a null or whitespace value in any of the four arguments, so every
 * instance has all four values set.
 */
using System;

namespace Connectors.NetScaler.Helpers.Values
{
    public class LoginPageFields
    {
        public string UsernameField { get; }
        public string PasswordField { get; }
        /// <summary>
        /// The parsing extensions fill this with the id of the credential whose type is "none".
        /// </summary>
        public string LoginButton { get; }
        public string AuthenticationRoute { get; }

        public LoginPageFields(string usernameField, string passwordField, string loginButton, string authenticationRoute)
        {
            if (string.IsNullOrWhiteSpace(usernameField))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(usernameField));
            }
            if (string.IsNullOrWhiteSpace(passwordField))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(passwordField));
            }
            if (string.IsNullOrWhiteSpace(loginButton))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(loginButton));
            }
            if (string.IsNullOrWhiteSpace(authenticationRoute))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(authenticationRoute));
            }

            UsernameField = usernameField;
            PasswordField = passwordField;
            LoginButton = loginButton;
            AuthenticationRoute = authenticationRoute;
        }
    }
}
