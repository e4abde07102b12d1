// Stand-in for the terminal GraphQL server's server information contract (Talrotro.Terminal.GraphQLServer.Common).
namespace Talrotro.Terminal.GraphQLServer.Common;

public interface IServerInfo
{
    double ApiVersion { get; }

    string ServerVersion { get; }

    DateTime StartTime { get; }

    double ServerUptime { get; }
}
