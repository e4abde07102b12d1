// Stand-ins for the terminal's SSO service and lock state, which the real server reaches in the terminal.
// Tokens are issued only for the client credentials and API keys listed in the clients file; others are refused.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using HotChocolate;
using Talrotro.Terminal.GraphQLServer.Common.Extensions;
using Talrotro.Terminal.GraphQLServer.Common.Services;

namespace Talrotro.Terminal.GraphQLServer.Host;

public sealed class TerminalSsoRequester(string clientsFile) : IServiceRequester
{
    private readonly byte[] _signingKey = RandomNumberGenerator.GetBytes(32);

    public Task<JsonElement> RequestAsync(string request, params (string key, object value)[] args)
    {
        var arg = args.ToDictionary(a => a.key, a => a.value as string ?? "");
        using var file = JsonDocument.Parse(File.ReadAllText(clientsFile));
        var now = DateTime.UtcNow;
        object reply = request switch
        {
            "getAccessToken" => file.RootElement.GetProperty("clients").EnumerateArray().FirstOrDefault(c =>
                    c.GetPropStringOrNull("clientId") == arg["clientId"] && c.GetPropStringOrNull("clientSecret") == arg["clientSecret"])
                is { ValueKind: JsonValueKind.Object } client
                ? new { accessToken = new { token = Base64Url(RandomNumberGenerator.GetBytes(32)), tokenExpiration = now.AddHours(1).ToString("o"),
                    credentialsExpiration = client.GetPropStringOrNull("credentialsExpiration") } }
                : new { error = "Invalid client credentials." },
            "getWagToken" when !file.RootElement.GetProperty("apiKeys").EnumerateArray().Any(k => k.GetString() == arg["apiKey"])
                => new { error = "Missing or unknown API key." },
            "getWagToken" when arg["origin"] == "" => new { error = "Missing origin." },
            "getWagToken" => new { wagToken = new { token = Jwt(new { aud = arg["origin"], iat = ToUnix(now), exp = ToUnix(now.AddMinutes(5)) }) } },
            _ => new { error = $"Unknown request {request}." }
        };
        return Task.FromResult(JsonSerializer.SerializeToElement(reply));
    }

    public JsonElement ProcessResponse(JsonElement response, string resultName)
    {
        if (response.GetPropStringOrNull("error") is { } error)
            throw new GraphQLException(error);
        return response.TryGetProperty(resultName, out var result) ? result : default;
    }

    private string Jwt(object claims)
    {
        var unsigned = Base64Url(JsonSerializer.SerializeToUtf8Bytes(new { alg = "HS256", typ = "JWT" })) + "." + Base64Url(JsonSerializer.SerializeToUtf8Bytes(claims));
        return unsigned + "." + Base64Url(HMACSHA256.HashData(_signingKey, Encoding.ASCII.GetBytes(unsigned)));
    }

    private static long ToUnix(DateTime time) => new DateTimeOffset(time).ToUnixTimeSeconds();

    private static string Base64Url(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
}

/// <summary>The terminal's lock state, read from the setting Terminal:Locked (appsettings.json, reloaded on change, or env Terminal__Locked).</summary>
public sealed class ConfigLockState(IConfiguration config) : ITerminalLockStateService
{
    public bool IsLocked => config.GetValue<bool>("Terminal:Locked");
}
