// Stand-in for a Citrix NetScaler gateway's forms logon in front of a StoreFront "Receiver for Web" site
// (/Citrix/StoreWeb), answering as the NetScaler connector's browser emulator and ParsingExtensions expect;
// sessions by cookie, the account it is started with, resources from its configuration.
using System;
using System.Collections.Concurrent;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Stubs.Appliance
{
    public static class NetScalerEndpoints
    {
        private const string GatewayCookie = "NSC_AAAC";
        private const string StoreWebCookie = "CtxsAuthId";
        private const string StoreWeb = "/Citrix/StoreWeb";

        /// <summary>
        /// Gateway sessions live only in this static dictionary for the life of the process and are
        /// never removed or timed out, whereas a real NetScaler Gateway ends sessions on logoff or
        /// timeout.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> GatewaySessions = new ConcurrentDictionary<string, bool>();
        private static readonly ConcurrentDictionary<string, bool> StoreWebSessions = new ConcurrentDictionary<string, bool>();

        public static void MapNetScaler(this WebApplication app)
        {
            var account = app.Services.GetRequiredService<StandInAccount>();

            app.MapPost("/cgi/GetAuthMethods", () =>
                Xml("<AuthenticationMethods><method name=\"ExplicitForms\" url=\"/nf/auth/getAuthenticationRequirements.do\"/></AuthenticationMethods>"));

            app.MapPost("/nf/auth/getAuthenticationRequirements.do", () =>
                Xml("<AuthenticateResponse><AuthenticationRequirements><PostBack>/nf/auth/doAuthentication.do</PostBack><Requirements>" +
                    "<Requirement><Credential><ID>login</ID><Type>username</Type></Credential></Requirement>" +
                    "<Requirement><Credential><ID>passwd</ID><Type>password</Type></Credential></Requirement>" +
                    "<Requirement><Credential><ID>loginBtn</ID><Type>none</Type></Credential></Requirement>" +
                    "</Requirements></AuthenticationRequirements></AuthenticateResponse>"));

            app.MapPost("/nf/auth/doAuthentication.do", async (HttpContext context) =>
            {
                var form = await context.Request.ReadFormAsync();
                // Only the single configured account is accepted, compared as exact strings,
                // whereas a real gateway checks credentials against its configured authentication
                // servers.
                if (form["login"] != account.Username || form["passwd"] != account.Password)
                {
                    return Xml("<AuthenticateResponse><Result>fail</Result></AuthenticateResponse>");
                }

                var session = Guid.NewGuid().ToString("N");
                GatewaySessions[session] = false;
                context.Response.Cookies.Append(GatewayCookie, session);
                return Xml("<AuthenticateResponse><Result>more-info</Result><AuthenticationRequirements><PostBack>/p/u/setClient.do</PostBack><Requirements>" +
                           "<Requirement><Credential><ID>nsg-setclient</ID><Type>none</Type></Credential></Requirement>" +
                           "</Requirements></AuthenticationRequirements></AuthenticateResponse>");
            });

            app.MapPost("/p/u/setClient.do", async (HttpContext context) =>
            {
                var form = await context.Request.ReadFormAsync();
                if (!HasSession(context, GatewayCookie, GatewaySessions) || form["nsg-setclient"] != "ica")
                {
                    return Xml("<AuthenticateResponse><Result>fail</Result></AuthenticateResponse>");
                }

                GatewaySessions[context.Request.Cookies[GatewayCookie]] = true;
                return Xml("<AuthenticateResponse><Result>success</Result><redirecturl>/cgi/setclient?wica</redirecturl></AuthenticateResponse>");
            });

            app.MapGet("/cgi/setclient", (HttpContext context) =>
                HasIcaClient(context) ? Xml($"<Response><RedirectURL>{StoreWeb}/</RedirectURL></Response>") : Results.Unauthorized());

            app.MapPost(StoreWeb + "/Home/Configuration", (HttpContext context) =>
                HasSession(context, GatewayCookie, GatewaySessions) ? Xml("<clientSettings><authManager getUsernameURL=\"Authentication/GetUserName\"/></clientSettings>") : Results.Unauthorized());

            app.MapPost(StoreWeb + "/Authentication/GetAuthMethods", (HttpContext context) =>
                HasSession(context, GatewayCookie, GatewaySessions)
                    ? Xml("<authMethods xmlns=\"http://citrix.com/delivery-services/webAPI/2-6/authMethods\"><method name=\"CitrixAGBasic\" url=\"GatewayAuth/Login\"/></authMethods>")
                    : Results.Unauthorized());

            app.MapPost(StoreWeb + "/GatewayAuth/Login", (HttpContext context) =>
            {
                if (!HasIcaClient(context))
                {
                    return Xml("<AuthenticateResponse xmlns=\"http://citrix.com/authentication/response/1\"><Result>fail</Result></AuthenticateResponse>");
                }

                var session = Guid.NewGuid().ToString("N");
                StoreWebSessions[session] = true;
                context.Response.Cookies.Append(StoreWebCookie, session);
                return Xml("<AuthenticateResponse xmlns=\"http://citrix.com/authentication/response/1\"><Status>success</Status><Result>success</Result></AuthenticateResponse>");
            });

            app.MapPost(StoreWeb + "/Resources/List", (HttpContext context) =>
                HasSession(context, StoreWebCookie, StoreWebSessions)
                    ? Results.Json(new
                    {
                        resources = account.Resources.Select(r => new
                        {
                            id = $"Controller.{r.Name}",
                            name = r.Name,
                            launchurl = $"Resources/LaunchIca/{Uri.EscapeDataString(r.Name)}.ica",
                            launchstatusurl = $"Resources/LaunchStatus/{Uri.EscapeDataString(r.Name)}.ica",
                            isdesktop = r.IsDesktop
                        })
                    })
                    : Results.Unauthorized());

            app.MapGet(StoreWeb + "/Resources/LaunchStatus/{name}.ica", (HttpContext context, string name) =>
                HasSession(context, StoreWebSessions) && account.Resources.Any(r => r.Name == name)
                    ? Results.Json(new { status = "success" })
                    : Results.Json(new { status = "failure" }));

            app.MapGet(StoreWeb + "/Resources/LaunchIca/{name}.ica", (HttpContext context, string name) =>
                HasSession(context, StoreWebSessions) && account.Resources.Any(r => r.Name == name)
                    ? Results.Text(account.IcaContent(name, context.Request.Host.Host), "application/x-ica")
                    : Results.NotFound());
        }

        private static bool HasIcaClient(HttpContext context) =>
            context.Request.Cookies.TryGetValue(GatewayCookie, out var session) && GatewaySessions.TryGetValue(session, out var icaClient) && icaClient;

        private static bool HasSession(HttpContext context, ConcurrentDictionary<string, bool> sessions) => HasSession(context, StoreWebCookie, sessions);

        private static bool HasSession(HttpContext context, string cookie, ConcurrentDictionary<string, bool> sessions) =>
            context.Request.Cookies.TryGetValue(cookie, out var session) && sessions.ContainsKey(session);

        private static IResult Xml(string xml) => StoreFrontEndpoints.Xml(xml, "text/xml");
    }
}
