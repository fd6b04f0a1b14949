/*
 * Checks the API clients that the app's container builds, swapping in a recording HTTP handler and
 * an in-memory P-256 key for the device key store. Build makes a CoreContainer with the API and
 * identity base URLs and registers both fakes as platform overrides. The first test checks that
 * each client factory sends to its configured server. The second checks that only the secured
 * client carries a bearer token once auth data is stored. Its header must name the key id and its
 * payload the customer, and its signature must verify under the test key.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Api.Interfaces;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Authentication.AuthTokenManager;
using BraraRen.Mobile.Core.Services.Core.Authentication.Models;
using BraraRen.Mobile.Core.Services.Core.KeyManager;
using DryIoc;

namespace BraraRen.Tests.Core;

[Collection("core")]
public class ApiFactoryTests
{
    /// <summary>Answers every request with a ping body and keeps the requests.</summary>
    private class RecordingHandler : HttpMessageHandler
    {
        public List<HttpRequestMessage> Requests { get; } = new();

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Requests.Add(request);
            // Every call gets the same 200 JSON reply, whatever was requested, which is enough for
            // the ping calls to read a response.
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent("""{"host":"test","instant":1,"version":"1"}""", Encoding.UTF8, "application/json")
            });
        }
    }

    /// <summary>The device key: signs as the key store does (DER).</summary>
    private class TestKeyManager : IKeyManager
    {
        /// <summary>
        /// One key per test instance, so Generate and GetPublicKey return the same public key and
        /// Sign uses its private half.
        /// </summary>
        public ECDsa Key { get; } = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        public byte[] Generate() => Key.ExportSubjectPublicKeyInfo();
        public byte[] GetPublicKey() => Key.ExportSubjectPublicKeyInfo();
        public byte[] Sign(byte[] buffer) => Key.SignData(buffer, HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence);
    }

    private readonly RecordingHandler _server = new();
    private readonly TestKeyManager _keys = new();

    /// <summary>
    /// Api:Url and Identity:Url give the two base URLs; the override registers the recorder and the
    /// key as instances, so clients send through the recorder and sign with this key.
    /// </summary>
    private CoreContainer Build() => new(
        new() { ["Api:Url"] = "http://api.test:5001", ["Identity:Url"] = "http://identity.test:5002" },
        (c, _, _) =>
        {
            c.RegisterInstance<HttpMessageHandler>(_server);
            c.RegisterInstance<IKeyManager>(_keys);
        });

    [Fact]
    public async Task Clients_call_the_configured_servers()
    {
        using var container = Build();

        await container.Resolve<IRefitApiFactory<IPingApi>>().Api.Ping(default);
        await container.Resolve<IIdentityApiFactory<ILocalUserAccountApi>>().Api.RequestChangeUsername(new RequestUserAccountAction { Username = "a@b.c" });

        // Requests are kept in send order, so index 0 is the ping and index 1 the identity call,
        // each path appended to its own base URL.
        Assert.Equal("http://api.test:5001/ping", _server.Requests[0].RequestUri!.ToString());
        Assert.Equal("http://identity.test:5002/v2/localUserAccounts/connect/requestChangeUsername", _server.Requests[1].RequestUri!.ToString());
    }

    [Fact]
    public async Task Only_authenticated_calls_carry_the_customers_token()
    {
        using var container = Build();
        var securePing = container.Resolve<IRefitApiFactory<ISecurePingApi>>().Api;

        await securePing.SecurePing(default);
        // The first secure ping goes out before any auth data exists and so carries no
        // Authorization header.
        await container.Resolve<IAuthTokenManager>().SetAuthData(new AuthData("kid-1", "public-key", "", "customer-1"), default);
        await securePing.SecurePing(default);
        await container.Resolve<IRefitApiFactory<IPingApi>>().Api.Ping(default);

        // Request 2 is the plain ping sent after sign-in: it stays unauthenticated even though a
        // token now exists.
        Assert.Null(_server.Requests[0].Headers.Authorization);
        Assert.Null(_server.Requests[2].Headers.Authorization);

        var authorization = _server.Requests[1].Headers.Authorization!;
        Assert.Equal("Bearer", authorization.Scheme);
        // A compact JWT: base64url header, payload and signature joined by dots.
        var parts = authorization.Parameter!.Split('.');
        Assert.Equal("kid-1", Json(parts[0]).GetProperty("kid").GetString());
        Assert.Equal("customer-1", Json(parts[1]).GetProperty("sub").GetString());
        // The signed input is the ASCII of header.payload. VerifyData defaults to the IEEE P1363
        // format (fixed-length r then s), so this passes only if the token carries Sign's DER
        // signature converted to that form.
        Assert.True(_keys.Key.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), FromBase64Url(parts[2]), HashAlgorithmName.SHA256));
    }

    private static JsonElement Json(string part) => JsonDocument.Parse(FromBase64Url(part)).RootElement;

    /// <summary>
    /// Base64url to base64: swap - and _ back, then pad to a multiple of four; length 10 gets (4 -
    /// 2) % 4 = 2 '=' and length 8 gets (4 - 0) % 4 = 0.
    /// </summary>
    private static byte[] FromBase64Url(string s) =>
        Convert.FromBase64String(s.Replace('-', '+').Replace('_', '/').PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
}
