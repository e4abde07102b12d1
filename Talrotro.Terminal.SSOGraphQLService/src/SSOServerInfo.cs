/*
 * Reports the API version, the build version and the uptime for the info query. Uptime is the
 * seconds elapsed since this object was constructed.
 */
using Talrotro.Terminal.GraphQLServer.Common;

namespace Talrotro.Terminal.SSOGraphQLService;

public class SSOServerInfo : IServerInfo
{
    public double ApiVersion => 1.0;

    /// <summary>
    /// Falls back to an empty string when there is no entry assembly or no version.
    /// </summary>
    public string ServerVersion { get; } =
        System.Reflection.Assembly.GetEntryAssembly()?.GetName()?.Version?.ToString() ?? "";

    private readonly DateTime _startTime = DateTime.Now;
    public DateTime StartTime => _startTime;

    public double ServerUptime => (DateTime.Now - _startTime).TotalSeconds;
}
