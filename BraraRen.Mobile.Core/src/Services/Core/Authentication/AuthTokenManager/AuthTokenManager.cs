/*
 * Keeps authentication data and tokens in secure storage, under keys from CacheKey. There are two
 * token slots, regular and temporary, both scoped by InstallationIdentifier. Setting either token
 * first removes the other, so right after a set only that slot holds a token. GetAuthToken is
 * serialized by a static AsyncLock. It returns the stored token when it has at least five minutes
 * left, and otherwise hands it to PerformTokenRefresh, which returns the token it is given
 * unchanged. The cancellation tokens accepted by these methods are not passed to storage.
 */
#nullable enable
using System;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Core.Authentication.Models;
using Nito.AsyncEx;
using Serilog;
using Serilog.Core;
using Microsoft.Extensions.Configuration;

using Xamarin.Essentials.Interfaces;
using Humanizer;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;
using Prism.Common;

namespace BraraRen.Mobile.Core.Services.Core.Authentication.AuthTokenManager
{
    public class AuthTokenManager : ServiceBase<AuthTokenManager>, IAuthTokenManager
    {
        /// <summary>
        /// Static, so every instance shares one lock. Only GetAuthToken takes it; the set and
        /// invalidate methods do not wait on it.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        private readonly Lazy<ISecureStorage> _secureStorageFactory;

        protected ISecureStorage SecureStorage => _secureStorageFactory.Value;

        public AuthTokenManager(Lazy<ILogger> loggerFactory, Lazy<ISecureStorage> secureStorageFactory) : base(loggerFactory)
        {
            _secureStorageFactory = secureStorageFactory;
        }

        #region AuthData

        public async ValueTask<AuthData?> GetAuthData(CancellationToken canceller)
        {
            // Null when nothing is stored under the auth data key; canceller is not used.
            return await SecureStorage.GetOrDefault<AuthData>(CacheKey.ForAuthData);
        }

        public async ValueTask<bool> HasAuthData(CancellationToken canceller)
        {
            return (await GetAuthData(canceller)) != null;
        }

        public async ValueTask InvalidateAuthData(CancellationToken canceller)
        {
            // Remove is synchronous; awaiting the completed task only lets the method keep its
            // async shape.
            SecureStorage.Remove(CacheKey.ForAuthData);
            await Task.CompletedTask;
        }

        public async ValueTask SetAuthData(AuthData data, CancellationToken canceller)
        {
            await SecureStorage.Set(CacheKey.ForAuthData, data);
        }

        #endregion

        #region AuthToken

        /// <summary>
        /// Reads storage without the lock. With allowExpired false, a token expiring 30 seconds
        /// from now counts as absent because of the one-minute margin.
        /// </summary>
        public async Task<bool> HasAuthToken(bool allowExpired)
        {
            var token = await SecureStorage.GetOrDefault<AuthToken>(CacheKey.ForAuthToken).ConfigureAwait(false);
            if (token == null)
            {
                return false;
            }

            return allowExpired || token.ExpiresAt >= DateTimeOffset.Now.AddMinutes(1);
        }

        public async Task<AuthToken?> GetAuthToken(CancellationToken canceller = default)
        {
            // The using block releases the lock on every return path and on exceptions.
            using (await Mutex.LockAsync())
            {
                var token = await SecureStorage.GetOrDefault<AuthToken>(CacheKey.ForAuthToken).ConfigureAwait(false);
                if (token == null)
                {
                    return null;
                }

                // If the token expires at least 5 minutes from now, we'll be OK
                if (token.ExpiresAt >= DateTimeOffset.Now.AddMinutes(5))
                {
                    return token;
                }

                return await PerformTokenRefresh(token, canceller);
            }
        }

        /// <summary>
        /// No lock and no expiry check; whatever is stored in the temporary slot is returned, or
        /// null.
        /// </summary>
        public Task<AuthToken?> GetTemporaryAuthToken(CancellationToken cancellationToken)
        {
            return SecureStorage.GetOrDefault<AuthToken>(CacheKey.ForTemporaryAuthToken);
        }

        /// <summary>
        /// Wraps the given token in a completed task, so an expiring token reaches the caller as it
        /// is.
        /// </summary>
        private Task<AuthToken> PerformTokenRefresh(AuthToken token, CancellationToken canceller)
        {
            return Task.FromResult(token);
        }

        /// <summary>
        /// Clears the regular token before writing the temporary one.
        /// </summary>
        public async Task SetTemporaryAuthToken(AuthToken token, CancellationToken canceller = default)
        {
            await InvalidateAuthToken();
            await SecureStorage.Set(CacheKey.ForTemporaryAuthToken, token);
        }

        /// <summary>
        /// Clears the temporary token before writing the regular one.
        /// </summary>
        public async Task SetAuthToken(AuthToken token, CancellationToken canceller = default)
        {
            await InvalidateTemporaryAuthToken();
            await SecureStorage.Set(CacheKey.ForAuthToken, token);
        }

        public Task InvalidateAuthToken()
        {
            SecureStorage.Remove(CacheKey.ForAuthToken);
            
            return Task.CompletedTask;
        }

        public Task InvalidateTemporaryAuthToken()
        {
            SecureStorage.Remove(CacheKey.ForTemporaryAuthToken);
            return Task.CompletedTask;
        }

        #endregion

        /// <summary>
        /// Queues a toast on the UI thread and returns at once; as an async void method it gives
        /// callers nothing to await.
        /// </summary>
        private async void TryShowToast(string message)
        {
            try
            {
                // BeginInvokeOnMainThread returns immediately, so the outer catch only sees errors
                // from queuing; errors while building or showing the toast hit the inner catch.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        // Prism's PageUtilities resolves the visible page starting from MainPage,
                        // and the toast is shown on that page.
                        var page = PageUtilities.GetCurrentPage(Application.Current.MainPage);
                        var toast = new ToastOptions
                        {
                            BackgroundColor = Color.Black.MultiplyAlpha(0.5),
                            CornerRadius = 10,
                            MessageOptions = new MessageOptions
                            {
                                Foreground = Color.White,
                                Font = Font.OfSize("Semibold", 12),
                                Message = message
                            }
                        };

                        await page.DisplayToastAsync(toast);
                    }
                    catch (Exception e)
                    {
                        // We don't really care if we fail to show the toast
                    }
                });
            }
            catch (Exception e)
            {
                // We don't really care if we fail to show the toast
            }
        }

        public static class CacheKey
        {
            /// <summary>
            /// Reads InstallationIdentifier on every access, so changing it switches slots. With
            /// "default", the key is "auth.token.default".
            /// </summary>
            public static string ForAuthToken => $"auth.token.{InstallationIdentifier}";
            public static string ForTemporaryAuthToken => $"auth.token.temporary.{InstallationIdentifier}";

            /// <summary>
            /// Not tied to InstallationIdentifier, so auth data has a single slot whatever
            /// identifier is set.
            /// </summary>
            public static string ForAuthData = "auth.data";

            /// <summary>
            /// Both token keys are built from this value, which starts as "default".
            /// </summary>
            public static string InstallationIdentifier { get; set; } = "default";
        }
    }
}
