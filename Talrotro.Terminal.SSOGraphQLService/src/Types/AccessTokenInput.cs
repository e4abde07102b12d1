using Talrotro.Terminal.GraphQLServer.Common;
using HotChocolate;

namespace Talrotro.Terminal.SSOGraphQLService.Types;

/// <summary>
/// An input object for requesting an access token.
/// </summary>
[GraphQLDescription("An input object for requesting an access token.")]
public class AccessTokenInput
{
    /// <summary>
    /// The ID of the client requesting the token.
    /// </summary>
    [GraphQLName("clientId")]
    [GraphQLDescription("The ID of the client requesting the token.")]
    [GraphQLNonNullType]
    [Constraint("^[0-9a-z]{32}$")]
    public required string ClientId { get; set; }

    /// <summary>
    /// The secret for the client requesting the token.
    /// </summary>
    [GraphQLName("clientSecret")]
    [GraphQLDescription("The secret for the client requesting the token.")]
    [GraphQLNonNullType]
    [Constraint("^[0-9a-z]{64}$")]
    public required string ClientSecret { get; set; }
}
