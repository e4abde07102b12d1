using HotChocolate;

namespace Talrotro.Terminal.SSOGraphQLService.Types;

/// <summary>
/// Represents information about the SSO API.
/// </summary>
[GraphQLName("SsoApiInfo")]
[GraphQLDescription("Represents information about the SSO API.")]
public class Info
{    /// <summary>
    /// Schema version of API.
    /// </summary>
    [GraphQLName("apiVersion")]
    [GraphQLDescription("Schema version of API.")]
    [GraphQLNonNullType]
    public double ApiVersion { get; set; }

    /// <summary>
    /// Server version of the API.
    /// </summary>
    [GraphQLName("serverVersion")]
    [GraphQLDescription("Server version of the API.")]
    [GraphQLNonNullType]
    public required string ServerVersion { get; set; }

    /// <summary>
    /// Server uptime in seconds.
    /// </summary>
    [GraphQLName("serverUptime")]
    [GraphQLDescription("Server uptime in seconds.")]
    [GraphQLNonNullType]
    public double ServerUptime { get; set; }
}
