/*
 * Resolves the SSO root queries. info copies the injected server info. accessToken and wagToken
 * each send named arguments through IServiceRequester.RequestAsync, pass the reply to
 * ProcessResponse with a key, and map the resulting JSON element to a GraphQL type. That mapping
 * throws GraphQLException when a required field is missing or blank. accessToken is refused before
 * any request is made if the terminal is reported locked.
 */
using Talrotro.Terminal.GraphQLServer.Common;
using Talrotro.Terminal.GraphQLServer.Common.Extensions;
using Talrotro.Terminal.GraphQLServer.Common.Services;
using Talrotro.Terminal.SSOGraphQLService.Types;
using HotChocolate;
using HotChocolate.Resolvers;

namespace Talrotro.Terminal.SSOGraphQLService.Schema.Query;

#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider declaring it as nullable.
public class Query
{
    private const string TerminalLockedMessage = "Terminal is locked. Please unlock the terminal to continue.";

    /// <summary>
    ///  Get Information about the SSO Service
    /// </summary>
    [GraphQLName("info"), GraphQLDescription("Get information about the SSO api")]
    public Info GetInfo([Service] IServerInfo serverInfo)
    {
        return new()
        {
            ApiVersion = serverInfo.ApiVersion,
            ServerUptime = serverInfo.ServerUptime,
            ServerVersion = serverInfo.ServerVersion
        };
    }

    /// <summary>
    /// Obtain an access token and its metadata by providing an input object with credentials.
    /// </summary>
    [GraphQLName("accessToken"), GraphQLDescription(
         "Obtain an access token and associated metadata by providing a single input object containing client credentials.")]
    public async Task<Types.AccessToken> GetAccessToken(AccessTokenInput input,
        [Service] IServiceRequester requester, [Service] ITerminalLockStateService lockStateService)
    {
        // Check if terminal is locked
        if (lockStateService?.IsLocked == true)
        {
            // A null lockStateService does not block the call, because the null-conditional yields
            // null and null == true is false.
            throw new GraphQLException(TerminalLockedMessage);
        }

        // The argument values come straight from the input object and are sent under these key
        // names.
        var args = new (string key, object value)[]
        {
            ("clientId", input.ClientId),
            ("clientSecret", input.ClientSecret),
        };

        var response = await requester.RequestAsync("getAccessToken", args);

        var accessTokenJson = requester.ProcessResponse(response, "accessToken");
        return ToAccessToken(accessTokenJson);
    }

    /// <summary>
    /// Obtain a WAG token for seamless authentication.
    /// </summary>
    [GraphQLName("wagToken"), GraphQLDescription("Obtain a WAG token for seamless authentication.")]
    public async Task<WagToken> GetWagToken(IResolverContext context,
        [Service] IServiceRequester requester)
    {
        // The apiKey and origin are read from the resolver context through Utils, not from query
        // arguments.
        var args = new (string key, object value)[]
        {
            ("apiKey", Utils.GetAuth(context)),
            ("origin", Utils.GetOrigin(context))
        };

        var response = await requester.RequestAsync("getWagToken", args);

        var wagTokenJson = requester.ProcessResponse(response, "wagToken");
        return ToWagToken(wagTokenJson);
    }

    private WagToken ToWagToken(System.Text.Json.JsonElement elem)
    {
        var token = elem.GetPropStringOrNull("token");
        // A token that is missing, empty or only whitespace, such as " ", is rejected.
        if (string.IsNullOrWhiteSpace(token))
        {
            throw new GraphQLException("Invalid WAG Token Result");
        }

        return new WagToken { Token = token };
    }

    private Types.AccessToken ToAccessToken(System.Text.Json.JsonElement elem)
    {
        var token = elem.GetPropStringOrNull("token");
        var credExpiration = elem.GetPropStringOrNull("credentialsExpiration");
        var tokenExpiration = elem.GetPropStringOrNull("tokenExpiration");

        // The token is checked with IsNullOrWhiteSpace, but the expirations only with
        // IsNullOrEmpty. A token of " " throws, while an expiration of " " passes.
        if (string.IsNullOrWhiteSpace(token) || string.IsNullOrEmpty(credExpiration) || string.IsNullOrEmpty(tokenExpiration))
        {
            throw new GraphQLException("Invalid Access Token Result");
        }

        // Both expiration strings are returned exactly as received, with no date parsing.
        return new Types.AccessToken
        {
            Token = token,
            CredentialsExpiration = credExpiration,
            TokenExpiration = tokenExpiration
        };
        
    }
}
