// Stand-in for the terminal GraphQL server's JSON helpers (Talrotro.Terminal.GraphQLServer.Common).
using System.Text.Json;

namespace Talrotro.Terminal.GraphQLServer.Common.Extensions;

public static class JsonElementExtensions
{
    /// <summary>The string value of a property; null when the element is no object or the property is missing or no string.</summary>
    public static string? GetPropStringOrNull(this JsonElement element, string name)
        => element.ValueKind == JsonValueKind.Object
           && element.TryGetProperty(name, out var value)
           && value.ValueKind == JsonValueKind.String
            ? value.GetString()
            : null;
}
