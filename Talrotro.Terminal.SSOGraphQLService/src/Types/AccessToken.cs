using HotChocolate;

namespace Talrotro.Terminal.SSOGraphQLService.Types;

/// <summary>
/// Represents the issued access token and its associated metadata.
/// </summary>
[GraphQLDescription("Represents the issued access token and its associated metadata.")]
public class AccessToken
{
    /// <summary>
    /// The actual token string used for authentication.
    /// </summary>
    [GraphQLName("token")]
    [GraphQLDescription("The actual token string used for authentication.")]
    [GraphQLNonNullType]
    public required string Token { get; set; }

    /// <summary>
    /// The ISO-8601 date/time (UTC) when the issued token will expire.
    /// </summary>
    [GraphQLName("tokenExpiration")]
    [GraphQLDescription("The ISO-8601 date/time (UTC) when the issued token will expire.")]
    [GraphQLNonNullType]
    public required string TokenExpiration { get; set; }

    /// <summary>
    /// The ISO-8601 date/time (UTC) when the associated credentials will expire.
    /// </summary>
    [GraphQLName("credentialsExpiration")]
    [GraphQLDescription("The ISO-8601 date/time (UTC) when the associated credentials will expire.")]
    [GraphQLNonNullType]
    public required string CredentialsExpiration { get; set; }
}
