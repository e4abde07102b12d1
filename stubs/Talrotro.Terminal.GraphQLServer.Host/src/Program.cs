// Stand-in for the terminal's GraphQL server: loads the plug-ins beside it, registers their services and schemas,
// and serves each schema as a plain POST endpoint on its routes at 127.0.0.1 (setting "Port").
using HotChocolate.Execution;
using Talrotro.Terminal.GraphQLServer.Common.Services;
using Talrotro.Terminal.GraphQLServer.Host;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
builder.WebHost.UseUrls($"http://127.0.0.1:{builder.Configuration["Port"] ?? "5099"}");
builder.Services.AddSingleton<IServiceRequester>(
    new TerminalSsoRequester(Path.GetFullPath(builder.Configuration["Terminal:ClientsFile"] ?? "sso-clients.json", AppContext.BaseDirectory)));
builder.Services.AddSingleton<ITerminalLockStateService>(new ConfigLockState(builder.Configuration));
var plugins = PluginHost.Load(builder.Configuration["PluginDir"] ?? AppContext.BaseDirectory, builder.Services);

var app = builder.Build();
foreach (var info in plugins.Select(p => p.GetServiceInfo()))
{
    foreach (var route in info.Routes)
        app.MapPost(route, (HttpContext http, IRequestExecutorResolver resolver) => PluginHost.ServeAsync(http, resolver, PluginHost.SchemaName(info)));
    app.Logger.LogInformation("loaded {Name} ({Id}) at {Routes}", info.Name, info.Id, info.Routes);
}
app.Run();
