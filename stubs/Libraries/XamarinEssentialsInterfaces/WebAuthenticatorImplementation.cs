// Stand-in for Xamarin.Essentials.Implementation's WebAuthenticator: opens the sign-in address as a
// browser would (GET, following redirects one by one, keeping cookies) until a redirect leads to the
// callback scheme the app gave, and returns that callback's query and fragment parameters.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    public class WebAuthenticatorImplementation : IWebAuthenticator
    {
        private const int MaxRedirects = 20;

        public async Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions webAuthenticatorOptions)
        {
            var url = webAuthenticatorOptions?.Url ?? throw new ArgumentNullException(nameof(webAuthenticatorOptions));
            var callbackScheme = webAuthenticatorOptions.CallbackUrl?.Scheme
                                 ?? throw new ArgumentNullException(nameof(webAuthenticatorOptions.CallbackUrl));
            DeviceHost.Request("browser", url.AbsoluteUri, "sign-in");

            using var handler = new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() };
            using var client = new HttpClient(handler);

            for (var hop = 0; hop <= MaxRedirects; hop++)
            {
                using var response = await client.GetAsync(url).ConfigureAwait(false);
                var location = response.Headers.Location;
                var isRedirect = (int)response.StatusCode is >= 300 and < 400 && location != null;
                if (!isRedirect)
                    // The page stays open without leading back to the app: the user can only close it.
                    throw new TaskCanceledException(
                        $"The sign-in page {url} answered {(int)response.StatusCode} without returning to the app.");

                var next = location.IsAbsoluteUri ? location : new Uri(url, location);
                if (string.Equals(next.Scheme, callbackScheme, StringComparison.OrdinalIgnoreCase))
                    return new WebAuthenticatorResult(ReadParameters(next));
                url = next;
            }

            throw new TaskCanceledException($"The sign-in page redirected more than {MaxRedirects} times.");
        }

        private static Dictionary<string, string> ReadParameters(Uri callback)
        {
            var result = new Dictionary<string, string>();
            foreach (var part in new[] { callback.Query, callback.Fragment })
            foreach (var pair in part.TrimStart('?', '#').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var cut = pair.IndexOf('=');
                var key = Uri.UnescapeDataString(cut < 0 ? pair : pair[..cut]);
                result[key] = cut < 0 ? "" : Uri.UnescapeDataString(pair[(cut + 1)..]);
            }
            return result;
        }
    }
}
