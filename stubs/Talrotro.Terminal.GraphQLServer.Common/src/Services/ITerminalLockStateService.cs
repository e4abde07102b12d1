// Stand-in for the terminal GraphQL server's lock state contract (Talrotro.Terminal.GraphQLServer.Common).
namespace Talrotro.Terminal.GraphQLServer.Common.Services;

public interface ITerminalLockStateService
{
    bool IsLocked { get; }
}
