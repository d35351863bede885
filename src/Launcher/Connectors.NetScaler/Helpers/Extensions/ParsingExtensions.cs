/*
 * Turns the text bodies of gateway responses into typed values: XML bodies go through LINQ to XML,
 * and JSON bodies go through the shared default deserializer. Most XML lookups match elements by
 * local name, ignoring case, so namespaces and letter case in the server's markup do not matter.
 * Every method parses the whole body again and keeps no state between calls. When an expected
 * element is missing, the methods fall back to a built-in route or a failure value instead of
 * throwing, but a body that is not well-formed XML makes XDocument.Parse throw.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using Connectors.NetScaler.Helpers.Values;
using MideZa.Core.Serialization;
using MideZa.Core.Serialization.Newtonsoft.Json;

namespace Connectors.NetScaler.Helpers.Extensions
{
    public static class ParsingExtensions
    {
        public static string ParseStoreWebUrlFromXmlResponse(this TextResponse result)
        {
            var xDocument = XDocument.Parse(result.TextResult);
            // Takes the first redirecturl element anywhere in the document and returns null when
            // there is none.
            var redirectElement = xDocument.Descendants().FirstOrDefault(el => el.Name.LocalName.Equals("redirecturl", StringComparison.CurrentCultureIgnoreCase));

            return redirectElement?.Value;
        }

        public static LoginPageFields ParseLoginPageFields(this TextResponse result)
        {
            var xDocument = XDocument.Parse(result.TextResult);
            // All Credential elements are collected first so that the username, password and none
            // entries can be picked by their type child in whatever order the page lists them.
            var credentialNodes = xDocument.Descendants().Where(el => el.Name.LocalName.Equals("Credential", StringComparison.CurrentCultureIgnoreCase)).ToArray();

            var authMethodEl = xDocument.Descendants().FirstOrDefault(el => el.Name.LocalName.Equals("postback", StringComparison.CurrentCultureIgnoreCase));
            // A page without a postback element falls back to the built-in authentication route.
            var authRoute = authMethodEl?.Value ?? "/nf/auth/doAuthentication.do";

            return CreateLoginPageFields(credentialNodes, authRoute);
        }

        public static string ParseRequirementsPath(this TextResponse result)
        {
            var xDocument = XDocument.Parse(result.TextResult);
            // Unlike the other lookups, this one matches the element name exactly and only without
            // a namespace, and the name attribute must equal ExplicitForms in exact case.
            var explicitFormsEl = xDocument.Descendants("method").FirstOrDefault(el => el.Attribute("name")?.Value == "ExplicitForms");

            // The built-in requirements path is used if the element or its url attribute is
            // absent.
            var getRequirementsPath = explicitFormsEl?.Attribute("url")?.Value ?? "/nf/auth/getAuthenticationRequirements.do";

            return getRequirementsPath;
        }

        public static LoginResult ParseLoginResult(this TextResponse result)
        {
            var xDocument = XDocument.Parse(result.TextResult);
            // A missing result element counts as "failed", so the method falls through to the
            // final failure return.
            var resultValue = xDocument.Descendants().FirstOrDefault(el => el.Name.LocalName.Equals("result", StringComparison.CurrentCultureIgnoreCase))?.Value ?? "failed";

            if (resultValue.Equals("success", StringComparison.CurrentCultureIgnoreCase))
            {
                // A success without a redirecturl element still succeeds, using the built-in
                // client-setting path as the post-back endpoint.
                var redirectUrl = xDocument.Descendants().FirstOrDefault(el => el.Name.LocalName.Equals("redirecturl", StringComparison.CurrentCultureIgnoreCase))?.Value ?? "/cgi/setclient?wica";

                return new LoginResult(true, false, redirectUrl);
            }

            // "more-info" means the server wants another post: the result carries the postback URL
            // and the id of the first credential element.
            if (resultValue.Equals("more-info", StringComparison.CurrentCultureIgnoreCase))
            {
                var postBackUrl = xDocument.Descendants().FirstOrDefault(el => el.Name.LocalName.Equals("postback", StringComparison.CurrentCultureIgnoreCase))?.Value ?? "/p/u/setClient.do";
                // Only the first credential element is examined, and its first id descendant is
                // taken.
                var idValue = xDocument.Descendants().FirstOrDefault(el => el.Name.LocalName.Equals("credential", StringComparison.CurrentCultureIgnoreCase))
                    ?.Descendants().FirstOrDefault(el => el.Name.LocalName.Equals("id", StringComparison.CurrentCultureIgnoreCase))?.Value;

                // Without an id there is nothing to post back, so this becomes a plain failure.
                if (idValue == null)
                {
                    return new LoginResult(false, false);
                }
                return new LoginResult(true, true, postBackUrl, idValue);
            }
            // Any other result value, including the defaulted "failed", is a failure that needs no
            // further step.
            return new LoginResult(false, false);
        }

        public static bool ParseAuthenticationResult(this TextResponse result)
        {
            var xDocument = XDocument.Parse(result.TextResult);
            // Uses the same default as login parsing: only a case-insensitive "success" gives
            // true, and a missing result gives false.
            var authResult = xDocument.Descendants().FirstOrDefault(el => el.Name.LocalName.Equals("result", StringComparison.CurrentCultureIgnoreCase))?.Value ?? "failed";

            return authResult.Equals("success", StringComparison.CurrentCultureIgnoreCase);
        }

        public static AuthenticationMethod[] ParseAuthenticationMethods(this TextResponse response)
        {
            var xDocument = XDocument.Parse(response.TextResult);
            var methodEl = xDocument.Descendants().Where(el => el.Name.LocalName.Equals("method", StringComparison.CurrentCultureIgnoreCase));

            // Every method element at any depth yields one entry, and name or url is null when
            // that attribute is missing.
            return methodEl.Select(el => new AuthenticationMethod(el.Attribute("name")?.Value, el.Attribute("url")?.Value)).ToArray();
        }

        public static IcaResourcesResponse ParseIcaResourcesResponse(this TextResponse response)
        {
            // Here the body is JSON rather than XML.
            return ((IDeserializer)JsonSerializer.Default).Deserialize<IcaResourcesResponse>(response.TextResult);
        }

        public static IcaLaunchUrlStatus ParseIcaLaunchStatus(this TextResponse response)
        {
            return ((IDeserializer)JsonSerializer.Default).Deserialize<IcaLaunchUrlStatus>(response.TextResult);
        }

        private static LoginPageFields CreateLoginPageFields(XElement[] credentialNodes, string authenticationUrl)
        {
            if (credentialNodes == null)
            {
                throw new ArgumentNullException(nameof(credentialNodes));
            }

            //users can switch the fields order, id is specified inside <Credential> element
            var usernameId = GetIdFromCredential(credentialNodes.FirstOrDefault(cn => CredentialTypeEquals(cn, "username")));
            // Each field takes the first credential of its type, so a duplicated type uses its
            // first occurrence. Example: with a password credential (id "p") listed before a
            // username credential (id "u"), usernameId is "u" and passwordId is "p".
            var passwordId = GetIdFromCredential(credentialNodes.FirstOrDefault(cn => CredentialTypeEquals(cn, "password")));
            // The none-type credential supplies the value stored as the login button.
            var noneId = GetIdFromCredential(credentialNodes.FirstOrDefault(cn => CredentialTypeEquals(cn, "none")));

            // The constructor rejects any null id, so a page that lacks a usable credential of any
            // of the three types throws ArgumentException here.
            return new LoginPageFields(usernameId, passwordId, noneId, authenticationUrl);
        }

        private static bool CredentialTypeEquals(XContainer credentialNode, string matchValue)
        {
            // A credential matches only if some type descendant equals the wanted value, ignoring
            // case.
            var valueEqualsPasswordType = credentialNode.Descendants().Where(el => el.Name.LocalName.Equals("type", StringComparison.CurrentCultureIgnoreCase))
                .Any(el => el.Value.Equals(matchValue, StringComparison.CurrentCultureIgnoreCase));
            // It must also have an id descendant that is not blank, so a credential with an empty
            // id is never picked.
            var elementWithIdIsPresent = credentialNode.Descendants().Where(el => el.Name.LocalName.Equals("id", StringComparison.CurrentCultureIgnoreCase))
                .Any(el => !string.IsNullOrWhiteSpace(el.Value));

            return valueEqualsPasswordType && elementWithIdIsPresent;
        }

        private static string GetIdFromCredential(XContainer credentialNode)
        {
            if (credentialNode == null)
            {
                return null;
            }

            // Returns the first id descendant's text, or null when no credential node was found.
            return credentialNode.Descendants().FirstOrDefault(el => el.Name.LocalName.Equals("id", StringComparison.CurrentCultureIgnoreCase))?.Value;
        }
    }
}
