// Stand-in for the load-testing appliance (a server that commands other machines, not rebuilt), a Citrix StoreFront
// store and a Citrix NetScaler gateway, on loopback: just what the launcher calls (the README lists it).
// Its port, launcher secret, account and resources come from appliance.json and the command line.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Stubs.Appliance
{
    public static class ApplianceServer
    {
        public static void Main(string[] args) => Build(args).Run();

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ContentRootPath = AppContext.BaseDirectory
            });
            builder.Configuration.AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appliance.json")).AddCommandLine(args);
            builder.WebHost.UseUrls($"http://127.0.0.1:{builder.Configuration.GetValue("Port", 5100)}");
            builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.Converters.Add(new JsonStringEnumConverter()));
            builder.Services.AddSignalR();
            builder.Services.AddSingleton(new ApplianceState(builder.Configuration["Secret"]));
            builder.Services.AddSingleton(new StandInAccount(builder.Configuration));

            var app = builder.Build();
            app.MapAppliance();
            app.MapStoreFront();
            app.MapNetScaler();
            return app;
        }
    }

    /// <summary>The account and the resources that the StoreFront and NetScaler stand-ins serve.</summary>
    public class StandInAccount
    {
        public string Username { get; }
        public string Password { get; }
        public string Domain { get; }
        public (string Name, bool IsDesktop)[] Resources { get; }

        public StandInAccount(IConfiguration configuration)
        {
            Username = configuration["Account:Username"];
            Password = configuration["Account:Password"];
            Domain = configuration["Account:Domain"];
            Resources = configuration.GetSection("Resources").GetChildren()
                .Select(r => (r["Name"], string.Equals(r["Type"], "desktop", StringComparison.OrdinalIgnoreCase)))
                .ToArray();
        }

        public string IcaContent(string resourceName, string host) =>
            string.Join("\r\n", "[WFClient]", "Version=2", "[ApplicationServers]", $"{resourceName}=", $"[{resourceName}]",
                $"Address={host}:1494", $"Title={resourceName}", "DesiredHRES=1024", "DesiredVRES=768", "ConnectionBar=1",
                "TWIMode=On", "RemoveICAFile=yes", string.Empty);
    }
}
