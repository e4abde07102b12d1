// Stand-in for the terminal GraphQL server's plug-in identity contract (Talrotro.Terminal.GraphQLServer.Common).
namespace Talrotro.Terminal.GraphQLServer.Common.Services;

public interface IServiceInfo
{
    string Id { get; }

    string Name { get; }

    List<string> Routes { get; }
}
