/*
 * Turns IUserApi calls into HTTP requests through Refit's request builder. It covers the user
 * profile, device details, push token registration, primary store, address, payment methods,
 * account updates and the dashboard. The constructor keeps an HttpClient and an IRequestBuilder.
 * Each method packs its request DTO and cancellation token into an array, asks requestBuilder for
 * the delegate of the interface method with that name and parameter types, runs it against Client
 * and awaits the typed response. Each method reads its own static type array, numbered by suffix
 * in the order the methods appear, so the pairing must be kept when methods are added or
 * reordered.
 */
namespace Refit.Implementation
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Refit;
    using System.ComponentModel;
    using System.Reflection;
    using System.Threading;
    using BraraRen.ApiClientRefitInternalGenerated;
    static partial class Generated
    {
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve]
        [Obfuscation(Exclude=true)]
        partial class BraraRenApiClientIUserApi : global::BraraRen.ApiClient.IUserApi, global::BraraRen.ApiClient.Base.IAuthenticatedApi, global::BraraRen.ApiClient.Base.IApi
        {
            /// <summary>
            /// Resolves interface methods to delegates that perform the HTTP call; assigned only in
            /// the constructor.
            /// </summary>
            readonly IRequestBuilder requestBuilder;
            /// <summary>
            /// The client every delegate sends through; get-only, so it stays the instance supplied
            /// at construction.
            /// </summary>
            public HttpClient Client { get; }
            /// <summary>
            /// Stores both dependencies as given for all methods below.
            /// </summary>
            public BraraRenApiClientIUserApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            public async Task<global::BraraRen.DTO.User.GetUserProfileResponseDTO> GetUserProfile(global::BraraRen.DTO.User.GetUserProfileRequestDTO request, CancellationToken canceller)
            {
                // The delegate takes arguments by position, so the request must come first and the
                // token second, as in the interface.
                var ______arguments = new object[] { request, canceller };
                
                // The type array passed here must hold exactly GetUserProfileRequestDTO then
                // CancellationToken, or no interface method will match the name and types.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetUserProfile", ______typeParameters );
                try
                {
                    // The delegate returns object; this cast throws InvalidCastException unless
                    // the interface declares this response DTO. ConfigureAwait(false) avoids
                    // resuming on the caller's synchronization context.
                    return await ((Task<global::BraraRen.DTO.User.GetUserProfileResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    // Failures from the delegate, the cast or the awaited request, including
                    // cancellation through canceller, are thrown on to the caller as the same
                    // exception object.
                    throw ex;
                }
            }
            /// <summary>
            /// Paired with typeParameters0, which must list UpdateDeviceDetailsRequestDTO and
            /// CancellationToken.
            /// </summary>
            public async Task<global::BraraRen.DTO.Device.UpdateDeviceDetailsResponseDTO> UpdateDeviceDetails(global::BraraRen.DTO.Device.UpdateDeviceDetailsRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateDeviceDetails", ______typeParameters0 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.Device.UpdateDeviceDetailsResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// The looked-up name is UnregisterDeviceDetails, while the request and response DTOs
            /// are named UnregisterDevice. The string must follow the interface method name, not
            /// the DTO names.
            /// </summary>
            public async Task<global::BraraRen.DTO.Device.UnregisterDeviceResponseDTO> UnregisterDeviceDetails(global::BraraRen.DTO.Device.UnregisterDeviceRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UnregisterDeviceDetails", ______typeParameters1 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.Device.UnregisterDeviceResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// Paired with typeParameters2; the request and response DTOs come from the Device
            /// namespace, like the two methods above.
            /// </summary>
            public async Task<global::BraraRen.DTO.Device.RegisterPushTokenResponseDTO> RegisterPushToken(global::BraraRen.DTO.Device.RegisterPushTokenRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RegisterPushToken", ______typeParameters2 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.Device.RegisterPushTokenResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// Paired with typeParameters3, which must list UnregisterPushTokenRequestDTO and
            /// CancellationToken.
            /// </summary>
            public async Task<global::BraraRen.DTO.Device.UnregisterPushTokenResponseDTO> UnregisterPushToken(global::BraraRen.DTO.Device.UnregisterPushTokenRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UnregisterPushToken", ______typeParameters3 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.Device.UnregisterPushTokenResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// Paired with typeParameters4, which must list SetPrimaryStoreRequestDTO and
            /// CancellationToken.
            /// </summary>
            public async Task<global::BraraRen.DTO.User.SetPrimaryStoreResponseDTO> SetPrimaryStore(global::BraraRen.DTO.User.SetPrimaryStoreRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("SetPrimaryStore", ______typeParameters4 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.User.SetPrimaryStoreResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// Paired with typeParameters5; the request and response DTOs come from the Address
            /// namespace.
            /// </summary>
            public async Task<global::BraraRen.DTO.Address.UpdateAddressResponseDTO> UpdateAddress(global::BraraRen.DTO.Address.UpdateAddressRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateAddress", ______typeParameters5 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.Address.UpdateAddressResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// Paired with typeParameters6; the request and response DTOs come from the Payment
            /// namespace, as with UpdatePaymentMethod below.
            /// </summary>
            public async Task<global::BraraRen.DTO.Payment.GetPaymentMethodsResponseDTO> GetPaymentMethods(global::BraraRen.DTO.Payment.GetPaymentMethodsRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetPaymentMethods", ______typeParameters6 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.Payment.GetPaymentMethodsResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// Paired with typeParameters7, which must list UpdatePaymentMethodRequestDTO and
            /// CancellationToken.
            /// </summary>
            public async Task<global::BraraRen.DTO.Payment.UpdatePaymentMethodResponseDTO> UpdatePaymentMethod(global::BraraRen.DTO.Payment.UpdatePaymentMethodRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdatePaymentMethod", ______typeParameters7 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.Payment.UpdatePaymentMethodResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// Paired with typeParameters8, which must list UpdateAccountRequestDTO and
            /// CancellationToken.
            /// </summary>
            public async Task<global::BraraRen.DTO.User.UpdateAccountResponseDTO> UpdateAccount(global::BraraRen.DTO.User.UpdateAccountRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateAccount", ______typeParameters8 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.User.UpdateAccountResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// The request DTO is in the User namespace but the response is GetAppDashboardResponse
            /// from Dashboard. The cast below must use whatever IUserApi declares as GetDashboard's
            /// return type, and typeParameters9 must list GetDashboardRequestDTO then
            /// CancellationToken.
            /// </summary>
            public async Task<global::BraraRen.DTO.Dashboard.GetAppDashboardResponse> GetDashboard(global::BraraRen.DTO.User.GetDashboardRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetDashboard", ______typeParameters9 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.Dashboard.GetAppDashboardResponse>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
        }
    }
}
