// Stand-in for the terminal GraphQL server's contract for requests to the terminal's services
// (Talrotro.Terminal.GraphQLServer.Common).
using System.Text.Json;

namespace Talrotro.Terminal.GraphQLServer.Common.Services;

public interface IServiceRequester
{
    /// <summary>Sends a named request with its arguments to the terminal and returns its reply.</summary>
    Task<JsonElement> RequestAsync(string request, params (string key, object value)[] args);

    /// <summary>Throws on an error reply; otherwise returns the reply's <paramref name="resultName"/> value.</summary>
    JsonElement ProcessResponse(JsonElement response, string resultName);
}
