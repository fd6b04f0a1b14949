/*
 * Loads a list of test tokens from a JSON resource embedded in the assembly and picks a random
 * entry whose Status matches a requested type. The list is read and deserialized only when Tokens
 * is first used. GetToken and GetTokenUrl run the same selection and differ only in whether they
 * return the entry's Token or its Uri. Each lookup sorts the list on random keys from one shared
 * static Random, then takes the first entry whose Status matches, ignoring case. A type with no
 * matching entry yields null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using FFImageLoading.Helpers;
using Serilog;

namespace BraraRen.Mobile.Core.Services.TestToken;

public class TestTokenService : ServiceBase<TestTokenService>, ITestTokenService {
    public List<TestToken> Tokens => _testTokensFactory.Value;
    /// <summary>
    /// Lazy defers reading the resource until Tokens is first read, then keeps the same list for
    /// the life of this instance.
    /// </summary>
    private readonly Lazy<List<TestToken>> _testTokensFactory = new(LoadTestTokens);
    public TestTokenService(Lazy<ILogger> loggerFactory) : base(loggerFactory) { }

    public string? GetToken(string type) {
        // Ordering on a random key shuffles the list, so repeated calls can return different
        // entries when several share a Status.
        var selected = Tokens
                       .OrderByDescending(_ => _r.Next())
                       .FirstOrDefault(item => string.Equals(item.Status, type, StringComparison.InvariantCultureIgnoreCase));
        return selected?.Token;
    }

    public string? GetTokenUrl(string type) {
        var selected = Tokens
                       .OrderByDescending(_ => _r.Next())
                       .FirstOrDefault(item => string.Equals(item.Status, type, StringComparison.InvariantCultureIgnoreCase));
        return selected?.Uri;
    }

    private static List<TestToken> LoadTestTokens() {
        var assembly = typeof(App).Assembly;
        var resourcePath = "BraraRen.Mobile.Core.Resources.Data.known-test-tokens.json";
        using var jsonStream = assembly.GetManifestResourceStream(resourcePath);
        using var jsonStreamReader = new StreamReader(jsonStream);
        var json = jsonStreamReader.ReadToEnd();
        // The JSON is expected to be an array of objects with Uri, Source, Token and Status
        // properties.
        return JsonSerializer.Deserialize<List<TestToken>>(json);
    }

    private static Random _r = new();
}

public class TestToken {
    public string Uri { get; set; }
    public string Source { get; set; }
    public string Token { get; set; }
    public string Status { get; set; }
}
