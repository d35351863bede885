// Stand-in for the load-testing appliance's launcher API and launchers hub, with control calls (the README lists them).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using LoginPi.LoginEnterprise.Contracts.Runtime;
using LoginPi.LoginEnterprise.Contracts.Runtime.UserSessions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;

namespace Stubs.Appliance
{
    public class ApplianceState
    {
        public string Secret { get; }
        public ConcurrentDictionary<string, bool> Tokens { get; } = new ConcurrentDictionary<string, bool>();
        public ConcurrentDictionary<Guid, UserSessionRecord> UserSessions { get; } = new ConcurrentDictionary<Guid, UserSessionRecord>();
        public ConcurrentDictionary<string, LauncherRecord> Launchers { get; } = new ConcurrentDictionary<string, LauncherRecord>();

        public ApplianceState(string secret)
        {
            Secret = secret;
        }

        public bool IsAuthorized(HttpContext context)
        {
            var header = context.Request.Headers.Authorization.ToString();
            var token = header.StartsWith("Bearer ", StringComparison.Ordinal) ? header.Substring(7) : context.Request.Query["access_token"].ToString();
            return Tokens.ContainsKey(token);
        }
    }

    public class UserSessionRecord
    {
        public JsonElement Settings { get; set; }
        public LoginStates State { get; set; } = LoginStates.Pending;
        public List<NewUserSessionEvent> Events { get; } = new List<NewUserSessionEvent>();
        public List<Property> Properties { get; } = new List<Property>();
    }

    public class LauncherRecord
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public int? UserSessions { get; set; }
    }

    public class LaunchersHub : Hub
    {
    }

    public static class ApplianceEndpoints
    {
        private static readonly Dictionary<UserSessionEvents, LoginStates> StateAfterEvent = new Dictionary<UserSessionEvents, LoginStates>
        {
            { UserSessionEvents.SessionReceived, LoginStates.Connecting },
            { UserSessionEvents.ConnectionFailed, LoginStates.Failed },
            { UserSessionEvents.ConnectionEnded, LoginStates.Ended }
        };

        public static void MapAppliance(this WebApplication app)
        {
            var state = app.Services.GetRequiredService<ApplianceState>();
            app.Use(async (context, next) =>
            {
                if (context.Request.Path.StartsWithSegments("/hubs/launchers") && !state.IsAuthorized(context))
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return;
                }

                await next();
            });
            app.MapHub<LaunchersHub>("/hubs/launchers");

            app.MapGet("/health", () => Results.Ok());
            app.MapPost("/token", (SecretRequest request) =>
            {
                if (request.Secret != state.Secret)
                {
                    return Results.Unauthorized();
                }

                var token = Guid.NewGuid().ToString("N");
                state.Tokens[token] = true;
                return Results.Ok(new { accessToken = token });
            });

            var api = app.MapGroup("/").AddEndpointFilter(async (context, next) =>
                state.IsAuthorized(context.HttpContext) ? await next(context) : Results.Unauthorized());

            api.MapGet("/version", (HttpContext context) =>
                Results.Ok(new { version = app.Configuration["Version"], serverUrl = $"{context.Request.Scheme}://{context.Request.Host}" }));
            api.MapPost("/launchers", (LauncherRecord launcher) =>
            {
                state.Launchers[launcher.Name] = launcher;
                return Results.NoContent();
            });
            api.MapPut("/launchers/{name}/load", (string name, LauncherRecord load) =>
            {
                state.Launchers.GetOrAdd(name, n => new LauncherRecord { Name = n }).UserSessions = load.UserSessions;
                return Results.NoContent();
            });
            api.MapGet("/user-sessions/{id:guid}/settings", (Guid id) =>
                state.UserSessions.TryGetValue(id, out var session) ? Results.Ok(session.Settings) : Results.NotFound());
            api.MapGet("/user-sessions/{id:guid}", (Guid id) =>
                state.UserSessions.TryGetValue(id, out var session) ? Results.Ok(new { id, loginState = session.State }) : Results.NotFound());
            api.MapPost("/user-sessions/{id:guid}/events", (Guid id, NewUserSessionEvent userSessionEvent) =>
            {
                if (!state.UserSessions.TryGetValue(id, out var session))
                {
                    return Results.NotFound();
                }

                lock (session)
                {
                    if (new UserSession { LoginState = session.State }.IsFinal())
                    {
                        return Results.Conflict();
                    }

                    session.Events.Add(userSessionEvent);
                    session.State = StateAfterEvent[userSessionEvent.Event];
                }

                return Results.NoContent();
            });
            api.MapPost("/user-sessions/{id:guid}/properties", (Guid id, Property[] properties) =>
            {
                if (!state.UserSessions.TryGetValue(id, out var session))
                {
                    return Results.NotFound();
                }

                lock (session)
                {
                    session.Properties.AddRange(properties);
                }

                return Results.NoContent();
            });

            var hub = app.Services.GetRequiredService<IHubContext<LaunchersHub>>();
            app.MapPost("/control/user-sessions", async (JsonElement settings) =>
            {
                var id = Guid.NewGuid();
                state.UserSessions[id] = new UserSessionRecord { Settings = settings };
                await hub.Clients.All.SendAsync("OnConnectionRequest", id);
                return Results.Ok(new { id });
            });
            app.MapPost("/control/user-sessions/{id:guid}/logoff", (Guid id) => EndSession(state, hub, id, LoginStates.LoggedOff, "OnSessionEnded"));
            app.MapPost("/control/user-sessions/{id:guid}/abort", (Guid id) => EndSession(state, hub, id, LoginStates.Aborted, "OnRequestEnded"));
            app.MapGet("/control/user-sessions/{id:guid}", (Guid id) =>
            {
                if (!state.UserSessions.TryGetValue(id, out var session))
                {
                    return Results.NotFound();
                }

                lock (session)
                {
                    return Results.Ok(new { loginState = session.State, events = session.Events.ToList(), properties = session.Properties.ToList() });
                }
            });
            app.MapGet("/control/launchers", () => Results.Ok(state.Launchers.Values));
        }

        private static async Task<IResult> EndSession(ApplianceState state, IHubContext<LaunchersHub> hub, Guid id, LoginStates loginState, string hubMethod)
        {
            if (!state.UserSessions.TryGetValue(id, out var session))
            {
                return Results.NotFound();
            }

            lock (session)
            {
                session.State = loginState;
            }

            await hub.Clients.All.SendAsync(hubMethod, id);
            return Results.NoContent();
        }

        public class SecretRequest
        {
            public string Secret { get; set; }
        }
    }
}
