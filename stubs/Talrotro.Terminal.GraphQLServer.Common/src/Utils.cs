// Stand-in for the terminal GraphQL server's request helpers (Talrotro.Terminal.GraphQLServer.Common).
// They read the caller's HTTP request, which the server hands to the executor as the global state "HttpContext".
using HotChocolate.Resolvers;
using Microsoft.AspNetCore.Http;

namespace Talrotro.Terminal.GraphQLServer.Common;

public static class Utils
{
    /// <summary>The Authorization header without its scheme ("Bearer key" gives "key"); empty when absent.</summary>
    public static string GetAuth(IResolverContext context)
    {
        var auth = GetHttpContext(context)?.Request.Headers.Authorization.ToString().Trim() ?? "";
        var space = auth.IndexOf(' ');
        return space < 0 ? auth : auth[(space + 1)..].Trim();
    }

    /// <summary>The Origin header; empty when absent.</summary>
    public static string GetOrigin(IResolverContext context)
        => GetHttpContext(context)?.Request.Headers.Origin.ToString().Trim() ?? "";

    private static HttpContext? GetHttpContext(IResolverContext context)
        => context.ContextData.TryGetValue(nameof(HttpContext), out var value) ? value as HttpContext : null;
}
