// Stand-in for the terminal GraphQL server's plug-in contract (Talrotro.Terminal.GraphQLServer.Common).
// The host also calls a plug-in's static CreateService(Serilog.ILogger), found by reflection.
using HotChocolate.Execution.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Talrotro.Terminal.GraphQLServer.Common.Services;

public interface IGraphQLService
{
    IServiceInfo GetServiceInfo();

    void ConfigureSchema(IRequestExecutorBuilder builder);

    void ConfigureServices(IServiceCollection services);
}
