using HotChocolate;

namespace Talrotro.Terminal.SSOGraphQLService.Types;

/// <summary>
/// Represents a WAG token for seamless authentication.
/// </summary>
[GraphQLDescription("Represents a WAG token for seamless authentication.")]
public class WagToken
{
    /// <summary>
    /// The signed WAG token string (JWT).
    /// </summary>
    [GraphQLName("token")]
    [GraphQLDescription("The signed WAG token string (JWT).")]
    [GraphQLNonNullType]
    public required string Token { get; set; }
}
