/*
 * Connects the SSO GraphQL endpoint to a shared host. CreateService builds the instance, and
 * ConfigureSchema makes Query the root query type. ConfigureServices registers the server info
 * that Query.GetInfo receives by injection, and GetServiceInfo returns one SsoServiceInfo kept for
 * the instance's lifetime.
 */
using Talrotro.Terminal.GraphQLServer.Common.Services;
using Talrotro.Terminal.SSOGraphQLService.Schema.Query;
using HotChocolate.Execution.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using Talrotro.Terminal.GraphQLServer.Common;

namespace Talrotro.Terminal.SSOGraphQLService;

public class SSOGraphQLService : IGraphQLService
{
    public SSOGraphQLService(ILogger logger)
    {
    }

    public static IGraphQLService CreateService(ILogger logger)
        => new SSOGraphQLService(logger);

    public IServiceInfo GetServiceInfo()
        => _serviceInfo;

    public void ConfigureSchema(IRequestExecutorBuilder builder)
    {
        builder.AddQueryType<Query>();
    }

    public void ConfigureServices(IServiceCollection services)
    {
        // One instance is built here at configuration time, so its start time and uptime count
        // from this call, not from the first request.
        services.AddSingleton<IServerInfo>(new SSOServerInfo());
    }

    private readonly IServiceInfo _serviceInfo = new SsoServiceInfo();
}
