/*
 * Identifies the SSO service to the host. Its Id equals the fixed assembly name, and it is served
 * under the single route "/sso".
 */
using System.Collections.Generic;
using Talrotro.Terminal.GraphQLServer.Common.Services;

namespace Talrotro.Terminal.SSOGraphQLService;

public class SsoServiceInfo : IServiceInfo
{
    public static string AssemblyName => "Talrotro.Terminal.SSOGraphQLService";

    public string Id => AssemblyName;

    public string Name => "SSO";

    /// <summary>
    /// Each read builds a new list, so a caller that changes it does not affect later reads.
    /// </summary>
    public List<string> Routes => ["/sso"];
}
