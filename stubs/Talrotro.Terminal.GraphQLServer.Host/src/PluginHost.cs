// Stand-in for the terminal's GraphQL server: the plug-in loading and the GraphQL-over-HTTP POST endpoint.
using System.Reflection;
using HotChocolate;
using HotChocolate.Execution;
using HotChocolate.Language;
using Talrotro.Terminal.GraphQLServer.Common.Services;

namespace Talrotro.Terminal.GraphQLServer.Host;

public static class PluginHost
{
    /// <summary>The service Id is its assembly name, whose dots a GraphQL schema name may not hold.</summary>
    public static string SchemaName(IServiceInfo info) => info.Id.Replace('.', '_');

    /// <summary>Creates each IGraphQLService found in dir's *GraphQLService.dll and registers its services and schema.</summary>
    public static List<IGraphQLService> Load(string dir, IServiceCollection services)
    {
        var plugins = new List<IGraphQLService>();
        foreach (var file in Directory.GetFiles(dir, "*GraphQLService.dll"))
        {
            foreach (var type in Assembly.LoadFrom(file).GetExportedTypes().Where(t => typeof(IGraphQLService).IsAssignableFrom(t) && !t.IsAbstract))
            {
                var create = type.GetMethod("CreateService", BindingFlags.Public | BindingFlags.Static, [typeof(Serilog.ILogger)])!;
                var plugin = (IGraphQLService)create.Invoke(null, [Serilog.Log.Logger])!;
                plugin.ConfigureServices(services);
                plugin.ConfigureSchema(services.AddGraphQL(SchemaName(plugin.GetServiceInfo())));
                plugins.Add(plugin);
            }
        }
        return plugins;
    }

    /// <summary>Runs a POSTed {query, operationName, variables} on the named schema and writes the JSON result.</summary>
    public static async Task ServeAsync(HttpContext http, IRequestExecutorResolver resolver, string schemaName)
    {
        using var body = new MemoryStream();
        await http.Request.Body.CopyToAsync(body, http.RequestAborted);
        http.Response.ContentType = "application/json";
        GraphQLRequest request;
        try
        {
            request = Utf8GraphQLRequestParser.Parse(body.ToArray())[0];
        }
        catch (SyntaxException ex)
        {
            http.Response.StatusCode = StatusCodes.Status400BadRequest;
            await http.Response.WriteAsJsonAsync(new { errors = new[] { new { message = ex.Message } } });
            return;
        }
        var executor = await resolver.GetRequestExecutorAsync(schemaName, http.RequestAborted);
        var operation = OperationRequestBuilder.New()
            .SetDocument(request.Query!)
            .SetOperationName(request.OperationName)
            .SetVariableValues(request.Variables?.FirstOrDefault())
            .SetServices(http.RequestServices)
            .SetGlobalState(nameof(HttpContext), http)
            .Build();
        await using var result = await executor.ExecuteAsync(operation, http.RequestAborted);
        await http.Response.WriteAsync(result.ToJson(), http.RequestAborted);
    }
}
