/*
 * Exposes user, identity account and new feature calls, adding a cache layer for the profile,
 * payment methods, dashboard and feature sets. Each Fetch method calls the API through
 * Cache.FetchAndCache under a fixed key. Its GetCached counterpart reads the same key without any
 * network call, so a cached read only has data once a fetch has stored it. Most other methods pass
 * the request straight to the API and leave the cache as it is. Username change, password change
 * and the NDSS customer list rely on a profile already in the cache. Device details calls go ahead
 * only when the authentication service reports a login, expired sessions included.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CustomerApi.Shared.DTO;
using FFImageLoading.Extensions;
using BraraRen.ApiClient;
using BraraRen.DTO.Device;
using BraraRen.DTO.Dashboard;
using BraraRen.DTO.Payment;
using BraraRen.DTO.Shared;
using BraraRen.DTO.User;
using BraraRen.DTO.Prescription;
using Plugin.Fingerprint;
using OneOf;
using static BraraRen.Mobile.Core.Services.User.UserService.CacheKey;
using BraraRen.Mobile.Core.Api.Interfaces;
using BraraRen.DTO.NewFeatures;
using System.Reactive;
using System.Text.Json.Serialization;
using FFImageLoading;
using FFImageLoading.Cache;
using Serilog;
using System.Threading;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Authentication;
using BraraRen.Mobile.Core.Services.Core.Authentication.AuthTokenManager;
using BraraRen.Mobile.Core.Services.Core.Cache;
using BraraRen.Mobile.Core.Services.Core.DeviceDetails;
using BraraRen.Mobile.Core.Services.User.Operations;
using BraraRen.DTO.Address;
using RemoveDependantRequestDTO = BraraRen.DTO.User.RemoveDependantRequestDTO;
using RedeemTokenRequestDTO = BraraRen.DTO.User.RedeemTokenRequestDTO;

namespace BraraRen.Mobile.Core.Services.User
{
    public class UserService : ServiceBase<UserService>, IUserService
    {
        /// <summary>
        /// Every dependency is held as a Lazy and resolved on first access through the matching
        /// property below, so building the service triggers no API factory work.
        /// </summary>
        private readonly Lazy<ICache> _cacheFactory;
        private readonly Lazy<IRefitApiFactory<IUserApi>> _userApiFactory;
        private readonly Lazy<IIdentityApiFactory<ILocalUserAccountApi>> _localUserAccountApiFactory;
        private readonly Lazy<IAuthenticationService> _authenticationService;
        private readonly Lazy<IDeviceDetailProvider> _deviceDetailProvider;
        private readonly Lazy<IRefitApiFactory<INewFeaturesApi>> _newFeaturesApiFactory;
        public ICache Cache => _cacheFactory.Value;
        public IUserApi UserApi => _userApiFactory.Value.Api;
        public ILocalUserAccountApi LocalUserAccountApi => _localUserAccountApiFactory.Value.Api;
        public IAuthenticationService AuthenticationService => _authenticationService.Value;
        public IDeviceDetailProvider DeviceDetailProvider => _deviceDetailProvider.Value;
        public INewFeaturesApi NewFeaturesApi => _newFeaturesApiFactory.Value.Api;

        /// <summary>
        /// These keys link each Fetch method with its GetCached reader. The feature sets key is
        /// also written by SetSeenFeatureSet, so the last of those two calls decides what is
        /// cached.
        /// </summary>
        public static class CacheKey
        {
            public const string ForUserProfile = "user.profile";
            public static string ForPaymentMethods =>
                "user.paymentmethods";
            public static string ForDashboard =>
                "user.dashboard";
            public static string ForNewFeatureSets => "app.featuresets";
        }

        public UserService(
            Lazy<ILogger> loggerFactory, 
            Lazy<ICache> cacheFactory,
            Lazy<IRefitApiFactory<IUserApi>> userApiFactory,
            Lazy<IAuthTokenManager> authTokenManagerFactory,
            Lazy<IIdentityApiFactory<ILocalUserAccountApi>> localUserAccountApiFactory,
            Lazy<IAuthenticationService> authenticationService,
            Lazy<IDeviceDetailProvider> deviceDetailProvider,
            Lazy<IRefitApiFactory<INewFeaturesApi>> newFeaturesApiFactory
        ) : base(loggerFactory)
        {
            _cacheFactory = cacheFactory;
            _userApiFactory = userApiFactory;
            _localUserAccountApiFactory = localUserAccountApiFactory;
            _authenticationService = authenticationService;
            _deviceDetailProvider = deviceDetailProvider;
            _newFeaturesApiFactory = newFeaturesApiFactory;
        }
            
        public Task<UserProfileDTO?> GetCachedUserProfile() => 
            Cache.GetOrDefault<UserProfileDTO?>(ForUserProfile);

        /// <summary>
        /// The onError callback returns null when the user asked for the refresh, so a failure is
        /// visible to them. For background refreshes it returns the cached profile instead. For
        /// example, if a background call fails while profile P is cached, the callback yields P.
        /// </summary>
        public Task<UserProfileDTO?> FetchUserProfile(
            bool userInitiated = false,
            CancellationToken canceller = default) =>
            Cache.FetchAndCache<UserProfileDTO?>(ForUserProfile,
                async () =>
                    (await UserApi.GetUserProfile(
                        new GetUserProfileRequestDTO(), canceller)).Profile,
                onError: async () =>
                    userInitiated
                        ? null
                        : await GetCachedUserProfile(),
                canceller: canceller);

        /// <summary>
        /// The cached profile is not updated here, so GetCachedUserProfile may show the old store
        /// until FetchUserProfile runs again.
        /// </summary>
        public Task<SetPrimaryStoreResponseDTO> SetPrimaryStore(
            SetPrimaryStoreRequestDTO request, 
            CancellationToken canceller = default) =>
            UserApi.SetPrimaryStore(request, canceller);

        /// <summary>
        /// As with SetPrimaryStore, the cached profile is left unchanged.
        /// </summary>
        public Task<UpdateAddressResponseDTO> UpdateAddress(UpdateAddressRequestDTO request, CancellationToken canceller) => 
            UserApi.UpdateAddress(request, canceller);

        public Task<GetPaymentMethodsResponseDTO?> GetCachedPaymentMethods() =>
            Cache.GetOrDefault<GetPaymentMethodsResponseDTO?>(ForPaymentMethods);

        /// <summary>
        /// No onError callback is passed here, unlike FetchUserProfile, so a failure is handled by
        /// the cache's default behaviour.
        /// </summary>
        public Task<GetPaymentMethodsResponseDTO?> FetchPaymentMethods(
            GetPaymentMethodsRequestDTO request,
            CancellationToken canceller) =>
            Cache.FetchAndCache<GetPaymentMethodsResponseDTO?>(ForPaymentMethods,
                () => UserApi.GetPaymentMethods(request, canceller),
                canceller: canceller);

        /// <summary>
        /// The cached payment methods are not refreshed after an update; call FetchPaymentMethods
        /// to bring them up to date.
        /// </summary>
        public Task<UpdatePaymentMethodResponseDTO> UpdatePaymentMethod(
            UpdatePaymentMethodRequestDTO request,
            CancellationToken canceller) =>
            UserApi.UpdatePaymentMethod(request, canceller);

        /// <summary>
        /// Leaves the cached profile as it is.
        /// </summary>
        public Task<UpdateAccountResponseDTO> UpdateAccount(
            UpdateAccountRequestDTO request,
            CancellationToken canceller) =>
            UserApi.UpdateAccount(request, canceller);

        /// <summary>
        /// The fetch is typed as non-nullable, but GetCachedDashboard reads the same key as
        /// nullable because nothing may have been cached yet.
        /// </summary>
        public Task<GetAppDashboardResponse> FetchDashboard(
            GetDashboardRequestDTO request,
            CancellationToken canceller) =>
            Cache.FetchAndCache<GetAppDashboardResponse>(ForDashboard,
                    () => UserApi.GetDashboard(request, canceller),
                    canceller: canceller);

        public Task<GetAppDashboardResponse?> GetCachedDashboard() =>
            Cache.GetOrDefault<GetAppDashboardResponse?>(ForDashboard);

        /// <summary>
        /// Dependant changes do not touch the cached profile's Customers, which
        /// GetCustomersWithNdssNumbers reads.
        /// </summary>
        public Task<RemoveDependantResponseDTO> RemoveDependant(
            RemoveDependantRequestDTO request,
            CancellationToken canceller) =>
            UserApi.RemoveDependant(request, canceller);

        public Task<UpdateDependantResponseDTO> UpdateDependant(
            UpdateDependantRequestDTO request,
            CancellationToken canceller) => 
            UserApi.UpdateDependant(request, canceller);

        /// <summary>
        /// Passes the request straight to the user API with no cache update.
        /// </summary>
        public Task<RedeemTokenResponseDTO> RedeemToken(
            RedeemTokenRequestDTO request,
            CancellationToken canceller
        ) => 
            UserApi.RedeemToken(request, canceller);

        public Task<UpdateGenericsPreferenceResponseDTO> UpdateGenericPreference(UpdateGenericsPreferenceRequestDTO request, CancellationToken canceller) {
            return UserApi.UpdateGenericsPreference(request, canceller);
        }

        public Task<GetFeedbackRequestResponseDTO> GetFeedbackRequest(GetFeedbackRequestRequestDTO request, CancellationToken canceller) {
            return UserApi.GetFeedbackRequest(request, canceller);
        }

        public Task<SetFeedbackResponseDTO> SetFeedback(SetFeedbackRequestDTO request, CancellationToken canceller) {
            return UserApi.SetFeedback(request, canceller);
        }

        /// <summary>
        /// Uses the email from the cached profile as the username. If no profile has been cached
        /// yet, false is returned. The cancellation token is not
        /// passed to the request.
        /// </summary>
        public async Task<bool> RequestChangeUsername(CancellationToken canceller) {
            var userProfile = await GetCachedUserProfile();
            if (userProfile is null) {
                return false;
            }
            var result = await LocalUserAccountApi.RequestChangeUsername(new RequestUserAccountAction {
                Username = userProfile.Email
            });
            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Same as RequestChangeUsername: false is returned if no profile is cached.
        /// </summary>
        public async Task<bool> RequestChangePassword(CancellationToken canceller) {
            var userProfile = await GetCachedUserProfile();
            if (userProfile is null) {
                return false;
            }
            var result = await LocalUserAccountApi.RequestChangePassword(new RequestUserAccountAction {
                Username = userProfile.Email
            });
            return result.IsSuccessStatusCode;
        }

        public async Task<SubmitDeviceDetailsResponse> SubmitDeviceDetails(
            SubmitDeviceDetailsRequest request,
            CancellationToken canceller = default) {
            // allowExpired lets a session with an expired token still count as logged in. Device
            // details can therefore be sent or removed before the token is renewed.
            if (!await AuthenticationService.IsLoggedIn(allowExpired: true)) {
                Logger.Information(
                    "Will not submit device details because user is not logged in");
                return new(SubmitDeviceDetailOutcomeKind.NotSubmitted);
            }
            // The request is a record, so with makes a copy that fills in the complete device
            // details and leaves the caller's instance unchanged.
            if (request.DeviceDetails is null) {
                request = request with {
                    DeviceDetails = DeviceDetailProvider.GetDeviceDetails(DeviceDetailsScope.All)
                };
            }
            // If this call throws, the exception reaches the caller and the Submitted outcome is
            // not returned.
            await UserApi.UpdateDeviceDetails(new UpdateDeviceDetailsRequestDTO {
                DeviceDetails = request.DeviceDetails
            }, canceller);
            Logger.Information("Submitted device details for logged in user");
            return new(SubmitDeviceDetailOutcomeKind.Submitted);
        }

        public async Task<UnregisterDeviceDetailsDetailsResponse> UnregisterDeviceDetails(UnregisterDeviceDetailsDetailsRequest request, CancellationToken canceller) {
            if (!await AuthenticationService.IsLoggedIn(allowExpired: true)) {
                Logger.Information(
                    "Will not unregister device details because user is not logged in");
                return new();
            }
            // Full details are gathered, but only the device identifier goes into the unregister
            // request.
            var deviceDetails = DeviceDetailProvider.GetDeviceDetails(DeviceDetailsScope.All);
            await UserApi.UnregisterDeviceDetails(new UnregisterDeviceRequestDTO {
                DeviceIdentifier = deviceDetails.DeviceIdentifier
            }, canceller);
            Logger.Information("Unregistered device details");
            return new();
        }

        /// <summary>
        /// Only dependants with a non-blank NDSS number are returned. This needs a cached profile;
        /// with no profile, an empty list is returned.
        /// </summary>
        public async Task<List<CustomerStubDTO>> GetCustomersWithNdssNumbers() {
            var userProfile = await GetCachedUserProfile();
            if (userProfile is null) {
                return new List<CustomerStubDTO>();
            }
            // Whitespace-only numbers count as missing. For customers with NDSS numbers "123",
            // null and "  ", only the first is returned.
            return userProfile.Customers.Where(x => !string.IsNullOrWhiteSpace(x.NdssNumber)).ToList();
        }

        /// <summary>
        /// Overwrites the feature sets entry with the latest response from the server.
        /// </summary>
        public Task<GetNewFeatureSetsResponseDTO> FetchNewFeatureSets(CancellationToken canceller) =>
            Cache.FetchAndCache<GetNewFeatureSetsResponseDTO>(ForNewFeatureSets,
                () => NewFeaturesApi.GetNewFeatureSets(new GetNewFeatureSetsRequestDTO(), canceller),
                canceller: canceller);

        public Task<GetNewFeatureSetsResponseDTO?> GetCachedNewFeatureSets() =>
            Cache.GetOrDefault<GetNewFeatureSetsResponseDTO?>(ForNewFeatureSets);

        /// <summary>
        /// The response from marking a set as seen replaces the cached feature sets, so a later
        /// GetCachedNewFeatureSets returns this response and not the previous fetch.
        /// </summary>
        public Task<GetNewFeatureSetsResponseDTO?> SetSeenFeatureSet(SetSeenFeatureSetRequestDTO request,
            CancellationToken canceller) =>
            Cache.FetchAndCache<GetNewFeatureSetsResponseDTO?>(ForNewFeatureSets,
                () => NewFeaturesApi.SetSeenFeatureSet(request, canceller),
                canceller: canceller);
    }
}
