// The wire of the server stand-in: the app's JSON, the routes read from the app's own Refit
// interfaces, and who is calling (the sign-in token or the device's signed JWT).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using CustomerApi.Shared.Converters;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using NodaTime;
using NodaTime.Serialization.SystemTextJson;

namespace BraraRen.Backend;

/// <summary>An answer other than 200: thrown by a handler, written as {"message": ...}.</summary>
public sealed class ApiError(int status, string message) : Exception(message)
{
    public int Status { get; } = status;
}

/// <summary>The signed-in customer if the call carries a valid token (deactivated ones too: only sign-in's continuation serves them).</summary>
public sealed record Caller(Customer Customer, Auth.Session Session);

public static class Wire
{
    /// <summary>The app's JSON: web defaults, enums by name, NodaTime, dashboard elements.</summary>
    public static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web)
    {
        Converters = { new JsonStringEnumConverter(), new ElementConverter() }
    }.ConfigureForNodaTime(DateTimeZoneProviders.Tzdb);

    private static readonly JsonSerializerOptions Plain = new JsonSerializerOptions(JsonSerializerDefaults.Web)
    {
        Converters = { new JsonStringEnumConverter() }
    }.ConfigureForNodaTime(DateTimeZoneProviders.Tzdb);

    /// <summary>
    /// Reads dashboard elements with CustomerApi.Shared's DashboardElementConverter; writes each as its own type,
    /// since that converter writes only the base fields for the kinds it has no case for (medication_action_summary).
    /// </summary>
    private sealed class ElementConverter : JsonConverter<CustomerApi.Shared.Dashboard.DashboardElement>
    {
        private static readonly DashboardElementConverter App = new();

        public override CustomerApi.Shared.Dashboard.DashboardElement Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
            App.Read(ref reader, typeToConvert, options);

        public override void Write(Utf8JsonWriter writer, CustomerApi.Shared.Dashboard.DashboardElement value, JsonSerializerOptions options) =>
            JsonSerializer.Serialize(writer, value, value.GetType(), Plain);
    }

    public static readonly List<string> Served = new();
    public static readonly List<string> Unserved = new();

    /// <summary>
    /// Maps every Refit method of <paramref name="api"/> that <paramref name="handlers"/> has a
    /// method of the same name for. The body is read as the interface's parameter type, the answer
    /// written as its Task's type. A handler parameter of type Customer requires a signed-in caller
    /// (else 401), Caller takes anyone, HttpContext gives the request; any other is the body.
    /// </summary>
    public static void Map(WebApplication app, Type api, object handlers, State state)
    {
        foreach (var method in api.GetMethods())
        {
            var http = method.GetCustomAttribute<Refit.HttpMethodAttribute>();
            if (http == null) continue;
            var handler = handlers.GetType().GetMethod(method.Name);
            var route = $"{http.Method.Method} {http.Path}";
            if (Served.Contains(route)) continue; // the same route in a second interface (INdssApi and IMedicationApi)
            if (handler == null) { if (!Unserved.Any(u => u.EndsWith($"({route})"))) Unserved.Add($"{api.Name}.{method.Name} ({route})"); continue; }

            var bodyType = method.GetParameters().Select(p => p.ParameterType).FirstOrDefault(t => t != typeof(CancellationToken));
            var resultType = method.ReturnType.IsGenericType ? method.ReturnType.GetGenericArguments()[0] : null;
            var parameters = handler.GetParameters();
            foreach (var p in parameters)
                if (p.ParameterType != typeof(Customer) && p.ParameterType != typeof(Caller) && p.ParameterType != typeof(HttpContext)
                    && (bodyType == null || !p.ParameterType.IsAssignableFrom(bodyType)))
                    throw new InvalidOperationException($"{handlers.GetType().Name}.{handler.Name}: parameter {p.Name} does not take {bodyType?.Name}");
            if (resultType != null && resultType != typeof(System.Net.Http.HttpResponseMessage) && !resultType.IsAssignableFrom(handler.ReturnType))
                throw new InvalidOperationException($"{handlers.GetType().Name}.{handler.Name} must return {resultType.Name}");

            Served.Add(route);
            app.MapMethods(http.Path, new[] { http.Method.Method }, async ctx =>
            {
                object body;
                try { body = bodyType == null ? null : await ReadBody(ctx, bodyType); }
                catch (JsonException e) { ctx.Response.StatusCode = 400; await ctx.Response.WriteAsJsonAsync(new { message = e.Message }, Json); return; }
                await Answer(ctx, state, resultType, caller => parameters.Select(p =>
                    p.ParameterType == typeof(Customer) ? (caller is { Customer.Deactivated: false } ? caller.Customer : throw new ApiError(401, "Sign in first"))
                    : p.ParameterType == typeof(Caller) ? caller
                    : p.ParameterType == typeof(HttpContext) ? ctx
                    : body).ToArray(), args => handler.Invoke(handlers, args));
            });
        }
    }

    /// <summary>Runs a handler under the state's lock and writes its answer (or its ApiError).</summary>
    public static async Task Answer(HttpContext ctx, State state, Type resultType, Func<Caller, object[]> bind, Func<object[], object> run)
    {
        object result;
        try
        {
            lock (state)
            {
                var caller = state.Auth.Identify(ctx.Request, state);
                try { result = run(bind(caller)); }
                finally { state.Save(); }
            }
        }
        catch (Exception e)
        {
            // A handler's ApiError is its answer; anything else is the stand-in's fault: 500.
            var inner = e is TargetInvocationException { InnerException: { } i } ? i : e;
            ctx.Response.StatusCode = inner is ApiError error ? error.Status : 500;
            await ctx.Response.WriteAsJsonAsync(new { message = inner.Message }, Json);
            return;
        }

        if (result is IResult custom) { await custom.ExecuteAsync(ctx); return; }
        if (resultType == null || resultType == typeof(System.Net.Http.HttpResponseMessage) || result == null) { ctx.Response.StatusCode = 200; return; }
        ctx.Response.ContentType = "application/json; charset=utf-8";
        await JsonSerializer.SerializeAsync(ctx.Response.Body, result, resultType, Json);
    }

    private static async Task<object> ReadBody(HttpContext ctx, Type type)
    {
        using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
        var text = await reader.ReadToEndAsync();
        if (string.IsNullOrWhiteSpace(text))
            return type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
        return JsonSerializer.Deserialize(text, type, Json);
    }
}

/// <summary>
/// Who is calling. The sign-in page starts a session: it registers the device's public key under
/// its key id and hands out an opaque token. The app then sends "Authorization: Bearer|App
/// &lt;value&gt;", the value being that token or a JWT it signed ES256 with a key of the session
/// (header kid = a registered key id, payload sub = the customer, exp). Key rotation adds a key to
/// the session; logout ends it (token and keys).
/// </summary>
public sealed class Auth
{
    public sealed class Session
    {
        public string CustomerId;
        public string Token;
        public HashSet<string> KeyIds = new();
    }

    private readonly Dictionary<string, Session> _tokens = new();
    private readonly Dictionary<string, (ECDsa Key, Session Session)> _keys = new();

    public Session Start(string customerId, string keyId, string publicKey)
    {
        var session = new Session { CustomerId = customerId, Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant() };
        AddKey(session, keyId, publicKey);
        _tokens[session.Token] = session;
        return session;
    }

    /// <summary>Registers a device key (X.509 SubjectPublicKeyInfo, base64 or URL-safe base64).</summary>
    public void AddKey(Session session, string keyId, string publicKey)
    {
        if (string.IsNullOrEmpty(keyId) || string.IsNullOrEmpty(publicKey)) throw new ApiError(400, "public_key_id and public_key are required");
        var key = ECDsa.Create();
        try { key.ImportSubjectPublicKeyInfo(FromBase64Url(publicKey), out _); }
        catch (Exception e) when (e is CryptographicException or FormatException) { throw new ApiError(400, "public_key is not an EC public key"); }
        _keys[keyId] = (key, session);
        session.KeyIds.Add(keyId);
    }

    /// <summary>A session as the state file keeps it: each key id with its public key.</summary>
    public sealed record SavedSession(string CustomerId, string Token, Dictionary<string, string> Keys);

    public List<SavedSession> Save() => _tokens.Values.Select(s => new SavedSession(s.CustomerId, s.Token,
        s.KeyIds.Where(_keys.ContainsKey).ToDictionary(k => k, k => Convert.ToBase64String(_keys[k].Key.ExportSubjectPublicKeyInfo())))).ToList();

    public void Restore(IEnumerable<SavedSession> sessions)
    {
        foreach (var saved in sessions)
        {
            var session = _tokens[saved.Token] = new Session { CustomerId = saved.CustomerId, Token = saved.Token };
            foreach (var (kid, key) in saved.Keys) AddKey(session, kid, key);
        }
    }

    public void End(Session session)
    {
        _tokens.Remove(session.Token);
        foreach (var kid in session.KeyIds) _keys.Remove(kid);
    }

    /// <summary>Ends every session of a customer (account deleted or deactivated).</summary>
    public void EndAll(string customerId)
    {
        foreach (var session in _tokens.Values.Where(s => s.CustomerId == customerId).ToList()) End(session);
    }

    public Caller Identify(HttpRequest request, State state)
    {
        var header = request.Headers.Authorization.ToString();
        var space = header.IndexOf(' ');
        if (space < 0) return null;
        var value = header[(space + 1)..].Trim();
        var session = _tokens.TryGetValue(value, out var s) ? s : VerifyJwt(value);
        var customer = session == null ? null : state.Customers.FirstOrDefault(c => c.Id == session.CustomerId);
        return customer == null ? null : new Caller(customer, session);
    }

    private Session VerifyJwt(string jwt)
    {
        var parts = jwt.Split('.');
        if (parts.Length != 3) return null;
        try
        {
            using var header = JsonDocument.Parse(FromBase64Url(parts[0]));
            if (!header.RootElement.TryGetProperty("kid", out var kid) || !_keys.TryGetValue(kid.GetString() ?? "", out var entry)) return null;
            var signature = FromBase64Url(parts[2]);
            var format = signature.Length == 64 ? DSASignatureFormat.IeeeP1363FixedFieldConcatenation : DSASignatureFormat.Rfc3279DerSequence;
            if (!entry.Key.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), signature, HashAlgorithmName.SHA256, format)) return null;
            using var payload = JsonDocument.Parse(FromBase64Url(parts[1]));
            if (payload.RootElement.TryGetProperty("exp", out var exp) && DateTimeOffset.FromUnixTimeSeconds(exp.GetInt64()) < DateTimeOffset.UtcNow.AddMinutes(-1)) return null;
            if (payload.RootElement.TryGetProperty("sub", out var sub) && sub.GetString() != entry.Session.CustomerId) return null;
            return entry.Session;
        }
        catch (Exception e) when (e is FormatException or JsonException or CryptographicException or InvalidOperationException) { return null; }
    }

    public static byte[] FromBase64Url(string text)
    {
        var s = text.Replace('-', '+').Replace('_', '/');
        return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
    }
}
