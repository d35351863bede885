// Stand-in for a Citrix StoreFront store at /Citrix/Store, answering as the StoreFront connector's StoreFrontApi,
// WebHelper and DataParser expect: token challenge, ExplicitForms logon of the account it is started with,
// resources from its configuration and ICA content for the resource asked.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Stubs.Appliance
{
    public static class StoreFrontEndpoints
    {
        private const string Store = "/Citrix/Store";
        private const string Realm = "Store";
        private const string PostBack = "/Citrix/Authentication/ExplicitForms/AuthenticateAttempt";

        /// <summary>
        /// Tokens are kept in memory with no expiry and are never revoked, whereas tokens issued by
        /// a real StoreFront expire after a set lifetime.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> Tokens = new ConcurrentDictionary<string, bool>();

        public static void MapStoreFront(this WebApplication app)
        {
            var account = app.Services.GetRequiredService<StandInAccount>();

            app.MapGet(Store + "/resources/v2", (HttpContext context) =>
            {
                if (!HasToken(context))
                {
                    var root = $"{BaseUrl(context)}{Store}/";
                    context.Response.Headers.WWWAuthenticate = $"CitrixAuth realm=\"{Realm}\", reqtokentemplate=\"http://citrix.com/delivery-services/1-0/auth/requesttoken\", " +
                                                               $"locations=\"{BaseUrl(context)}/Citrix/Authentication/auth/v1/token\", serviceroot-hint=\"{root}\"";
                    return Results.StatusCode(StatusCodes.Status401Unauthorized);
                }

                var resources = string.Concat(account.Resources.Select(r =>
                    $"<resource><id>Controller.{Escape(r.Name)}</id><title>{Escape(r.Name)}</title>" +
                    $"<launchica>{BaseUrl(context)}{Store}/resources/v2/{Uri.EscapeDataString(r.Name)}/launch/ica</launchica>" +
                    $"<resourcetype>{(r.IsDesktop ? "Citrix.MPS.Desktop" : "Citrix.MPS.App")}</resourcetype></resource>"));
                return Xml($"<resources xmlns=\"http://citrix.com/delivery-services/1-0/resources\">{resources}</resources>",
                    "application/vnd.citrix.resources+xml");
            });

            app.MapPost("/Citrix/Authentication/auth/v1/token", (HttpContext context) =>
            {
                var choices = $"<choices><choice><protocol>ExplicitForms</protocol><location>{BaseUrl(context)}/Citrix/Authentication/ExplicitForms/Start</location></choice></choices>";
                return Xml(choices, "application/vnd.citrix.authenticationmethods+xml", StatusCodes.Status300MultipleChoices);
            });

            app.MapPost("/Citrix/Authentication/ExplicitForms/Start", () => LogonForm());

            app.MapPost(PostBack, async (HttpContext context) =>
            {
                var form = await context.Request.ReadFormAsync();
                var username = form["username"].ToString();
                // The domain field that the logon form asks for is never read here. Only a bare
                // username or Domain\Username matching the configured account passes.
                var validUser = username == account.Username || username == $"{account.Domain}\\{account.Username}";
                if (!validUser || form["password"] != account.Password)
                {
                    return LogonForm();
                }

                var token = Guid.NewGuid().ToString("N");
                Tokens[token] = true;
                return Xml($"<?xml version=\"1.0\" encoding=\"utf-8\"?><requesttokenresponse xmlns=\"http://citrix.com/delivery-services/1-0/auth/requesttokenresponse\">" +
                           $"<for-service>{Realm}</for-service><token>{token}</token></requesttokenresponse>", "application/vnd.citrix.requesttokenresponse+xml");
            });

            app.MapPost(Store + "/resources/v2/{name}/launch/ica", (HttpContext context, string name) =>
            {
                if (!HasToken(context))
                {
                    return Results.StatusCode(StatusCodes.Status401Unauthorized);
                }

                var resource = account.Resources.FirstOrDefault(r => r.Name == name);
                if (resource.Name == null)
                {
                    return Xml("<launch xmlns=\"http://citrix.com/delivery-services/1-0/launch\" status=\"failure\"/>", "application/vnd.citrix.launchdata+xml");
                }

                return Xml($"<?xml version=\"1.0\" encoding=\"utf-8\"?><launch xmlns=\"http://citrix.com/delivery-services/1-0/launch\" status=\"success\">" +
                           $"<result><ica>{Escape(account.IcaContent(name, context.Request.Host.Host))}</ica></result></launch>", "application/vnd.citrix.launchdata+xml");
            });
        }

        private static IResult LogonForm()
        {
            static string Requirement(string id, string input) =>
                $"<Requirement><Credential><ID>{id}</ID><Type>{id}</Type></Credential><Input>{input}</Input></Requirement>";

            return Xml("<AuthenticateResponse xmlns=\"http://citrix.com/authentication/response/1\"><Status>success</Status><Result>more-info</Result>" +
                       $"<StateContext>{Guid.NewGuid():N}</StateContext><AuthenticationRequirements><PostBack>{PostBack}</PostBack>" +
                       "<CancelPostBack>/Citrix/Authentication/ExplicitForms/CancelAuthenticate</CancelPostBack><Requirements>" +
                       Requirement("username", "<Text><InitialValue></InitialValue></Text>") +
                       Requirement("password", "<Text><Secret>true</Secret><InitialValue></InitialValue></Text>") +
                       Requirement("domain", "<Text><InitialValue></InitialValue></Text>") +
                       Requirement("loginBtn", "<Button>Log On</Button>") +
                       "</Requirements></AuthenticationRequirements></AuthenticateResponse>", "application/vnd.citrix.authenticateresponse-1+xml");
        }

        private static bool HasToken(HttpContext context)
        {
            var header = context.Request.Headers.Authorization.ToString();
            return header.StartsWith("CitrixAuth ", StringComparison.Ordinal) && Tokens.ContainsKey(header.Substring("CitrixAuth ".Length));
        }

        internal static string BaseUrl(HttpContext context) => $"{context.Request.Scheme}://{context.Request.Host}";

        internal static string Escape(string text) => SecurityElement.Escape(text);

        internal static IResult Xml(string xml, string contentType, int statusCode = StatusCodes.Status200OK) =>
            Results.Text(xml, contentType, statusCode: statusCode);
    }
}
