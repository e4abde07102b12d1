/*
 * Runs the SSO GraphQL plug-in the way the host does: the host code loads it from the test's base
 * directory, registers it in a fresh ServiceCollection and serves one POST request through
 * PluginHost.ServeAsync. Host builds the container with a requester reading sso-clients.json and a
 * lock state read from in-memory configuration. Post calls Host, writes the query and variables to
 * the request body, runs the request and parses the response body as JSON. As each Post builds a
 * new container, tests share no state, and the lock flag can be chosen per request.
 */
using System.Text;
using System.Text.Json;
using HotChocolate.Execution;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Talrotro.Terminal.GraphQLServer.Common;
using Talrotro.Terminal.GraphQLServer.Common.Services;
using Talrotro.Terminal.GraphQLServer.Host;
using Xunit;

namespace Talrotro.Terminal.SSOGraphQLService.Tests;

// Runs queries as the host does: the plug-in loaded and registered by the host, served through its POST endpoint code,
// with the sample clients file (host stand-in) behind IServiceRequester.
public class SsoGraphQLServiceTests
{
    /// <summary>
    /// Id is 32 lower-case hexadecimal characters, and Secret is Id written twice, 64 characters.
    /// </summary>
    private const string Id = "0123456789abcdef0123456789abcdef";
    private const string Secret = Id + Id;
    /// <summary>
    /// The query takes one input variable, $i, and asks for the token and both expirations.
    /// </summary>
    private const string TokenQuery = "query($i: AccessTokenInput!) { accessToken(input: $i) { token tokenExpiration credentialsExpiration } }";

    private static (IServiceProvider Provider, IGraphQLService Plugin) Host(bool locked = false)
    {
        var services = new ServiceCollection();
        services.AddSingleton<IServiceRequester>(new TerminalSsoRequester(Path.Combine(AppContext.BaseDirectory, "sso-clients.json")));
        // The lock flag reaches the service as the text of a bool, True or False, under
        // Terminal:Locked.
        services.AddSingleton<ITerminalLockStateService>(new ConfigLockState(new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?> { ["Terminal:Locked"] = locked.ToString() }).Build()));
        // Load must find exactly one plug-in and registers its services before the provider is
        // built, so those services are in the provider returned.
        var plugin = Assert.Single(PluginHost.Load(AppContext.BaseDirectory, services));
        return (services.BuildServiceProvider(), plugin);
    }

    private static async Task<JsonElement> Post(string query, object? variables = null, bool locked = false, string? auth = null, string? origin = null)
    {
        var (provider, plugin) = Host(locked);
        var http = new DefaultHttpContext { RequestServices = provider };
        // The anonymous object serializes to the JSON properties query and variables; variables is
        // null when none are given.
        http.Request.Body = new MemoryStream(JsonSerializer.SerializeToUtf8Bytes(new { query, variables }));
        if (auth != null) http.Request.Headers.Authorization = auth;
        if (origin != null) http.Request.Headers.Origin = origin;
        // The response body is replaced with a MemoryStream so that the whole reply can be read
        // back after serving.
        http.Response.Body = new MemoryStream();
        await PluginHost.ServeAsync(http, provider.GetRequiredService<IRequestExecutorResolver>(), PluginHost.SchemaName(plugin.GetServiceInfo()));
        return JsonDocument.Parse(Encoding.UTF8.GetString(((MemoryStream)http.Response.Body).ToArray())).RootElement;
    }

    /// <summary>
    /// Returns the first error's message; throws if the result has no errors array.
    /// </summary>
    private static string Error(JsonElement result) => result.GetProperty("errors")[0].GetProperty("message").GetString()!;

    [Fact]
    public async Task Plugin_RegistersIdentityServicesAndSchema()
    {
        var (provider, plugin) = Host();
        var info = plugin.GetServiceInfo();
        Assert.Equal(("Talrotro.Terminal.SSOGraphQLService", "SSO", "/sso"), (info.Id, info.Name, Assert.Single(info.Routes)));
        Assert.NotNull(provider.GetService<IServerInfo>());
        var executor = await provider.GetRequiredService<IRequestExecutorResolver>().GetRequestExecutorAsync(PluginHost.SchemaName(info));
        // Introspection fields, whose names start with two underscores, are left out and the rest
        // are sorted before comparing.
        Assert.Equal(["accessToken", "info", "wagToken"], executor.Schema.QueryType.Fields.Select(f => f.Name).Where(n => !n.StartsWith("__")).Order());
    }

    [Fact]
    public async Task Info_ReturnsApiVersionServerVersionAndUptime()
    {
        var info = (await Post("{ info { apiVersion serverVersion serverUptime } }")).GetProperty("data").GetProperty("info");
        Assert.Equal(1.0, info.GetProperty("apiVersion").GetDouble());
        // serverVersion must equal the entry assembly's version, or an empty string when there is
        // none.
        Assert.Equal(System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "", info.GetProperty("serverVersion").GetString());
        Assert.True(info.GetProperty("serverUptime").GetDouble() >= 0);
    }

    [Fact]
    public async Task AccessToken_ListedCredentials_GiveToken()
    {
        var token = (await Post(TokenQuery, new { i = new { clientId = Id, clientSecret = Secret } })).GetProperty("data").GetProperty("accessToken");
        Assert.False(string.IsNullOrWhiteSpace(token.GetProperty("token").GetString()));
        Assert.Equal("2027-12-31T00:00:00.0000000Z", token.GetProperty("credentialsExpiration").GetString());
        // The token expiry is parsed and must lie after the current UTC time.
        Assert.True(DateTime.Parse(token.GetProperty("tokenExpiration").GetString()!).ToUniversalTime() > DateTime.UtcNow);
    }

    [Fact]
    public async Task AccessToken_TerminalLocked_Refused()
    {
        var result = await Post(TokenQuery, new { i = new { clientId = Id, clientSecret = Secret } }, locked: true);
        Assert.Equal("Terminal is locked. Please unlock the terminal to continue.", Error(result));
    }

    [Theory]
    [InlineData("0123456789ABCDEF0123456789abcdef", Secret)]
    [InlineData(Id, "0123456789abcdef")]
    public async Task AccessToken_MalformedIdOrSecret_RefusedBeforeTerminal(string clientId, string clientSecret)
    {
        // The first case changes the id's letters to upper case, the second halves the secret to
        // 16 characters; both must fail input validation with CONSTRAINT_VIOLATION.
        var result = await Post(TokenQuery, new { i = new { clientId, clientSecret } });
        Assert.Equal("CONSTRAINT_VIOLATION", result.GetProperty("errors")[0].GetProperty("extensions").GetProperty("code").GetString());
    }

    [Fact]
    public async Task AccessToken_WrongCredentials_Refused()
    {
        // Replacing '0' with 'f' keeps the secret 64 hex characters long, so it passes the format
        // checks but no longer matches; each half now starts with f.
        var result = await Post(TokenQuery, new { i = new { clientId = Id, clientSecret = Secret.Replace('0', 'f') } });
        Assert.Equal("Invalid client credentials.", Error(result));
    }

    [Fact]
    public async Task WagToken_ApiKeyAndOrigin_GiveToken()
    {
        var result = await Post("{ wagToken { token } }", auth: "Bearer sample-api-key", origin: "https://app.example");
        // The token must split into three dot-separated segments, the shape of a JSON Web Token.
        Assert.Equal(3, result.GetProperty("data").GetProperty("wagToken").GetProperty("token").GetString()!.Split('.').Length);
    }

    [Theory]
    [InlineData(null, "https://app.example", "Missing or unknown API key.")]
    [InlineData("Bearer sample-api-key", null, "Missing origin.")]
    public async Task WagToken_WithoutApiKeyOrOrigin_Refused(string? auth, string? origin, string message)
    {
        // Each case leaves out one of the Authorization and Origin headers and expects the message
        // for that header.
        Assert.Equal(message, Error(await Post("{ wagToken { token } }", auth: auth, origin: origin)));
    }
}
