using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Launcher.DI.Setup
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddLayerDependencies(this IServiceCollection services, IConfiguration configuration)
        {
            return services;
        }

        public static IServiceCollection AddMicroserviceClientLoggers(this IServiceCollection services, IConfiguration configuration)
        {
            return services;
        }
    }
}
