/*
 * Registers this device's push token with the user API. `Handle` reads the device's identity from
 * the device detail provider and merges it with the token and provider identifier carried by the
 * request. It sends them in one `RegisterPushToken` call and reports that call's `Success` flag.
 * Both dependencies are held as `Lazy` factories and are only resolved when `Handle` first touches
 * them.
 */
using MediatR;
using BraraRen.ApiClient;
using BraraRen.DTO.Device;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Handlers.Abstractions;
using BraraRen.Mobile.Core.Services.Core.DeviceDetails;
using BraraRen.Mobile.Core.Services.Core.PushNotification.Handlers.Operations;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.Core.PushNotification.Handlers
{
    public class RegisterPushDetailsHandler : HandlerBase<RegisterPushDetailsHandler, RegisterPushDetailsRequest, RegisterPushDetailsResponse>
    {
        private readonly Lazy<IRefitApiFactory<IUserApi>> _userApiFactory;
        private readonly Lazy<IDeviceDetailProvider> _deviceDetailProviderFactory;
        /// <summary>
        /// Each access goes through the lazy factory, so the API client is not built until a
        /// request is actually handled.
        /// </summary>
        protected IUserApi UserApi => _userApiFactory.Value.Api;
        protected IDeviceDetailProvider DeviceDetailProvider => _deviceDetailProviderFactory.Value;

        public RegisterPushDetailsHandler(Lazy<ILogger> loggerFactory, Lazy<IRefitApiFactory<IUserApi>> userApiFactory, Lazy<IDeviceDetailProvider> deviceDetailProviderFactory) : base(loggerFactory)
        {
            _userApiFactory = userApiFactory;
            _deviceDetailProviderFactory = deviceDetailProviderFactory;
        }

        public override async Task<RegisterPushDetailsResponse> Handle(RegisterPushDetailsRequest request, CancellationToken cancellationToken)
        {
            var deviceDetails = DeviceDetailProvider.GetDeviceDetails();

            // The request's `ExternalIdentifier` becomes `PushProviderIdentifier`, and platform
            // and device type come from the device details rather than the request. Nothing here
            // catches errors, so an exception from this call passes straight out of `Handle`.
            var registerPushNotificationResponse = await UserApi.RegisterPushToken(new RegisterPushTokenRequestDTO
            {
                DeviceIdentifier = deviceDetails.DeviceIdentifier,
                DevicePlatform = deviceDetails.DevicePlatform,
                DeviceType = deviceDetails.DeviceType,
                PushToken = request.PushToken,
                PushProviderIdentifier = request.ExternalIdentifier
            }, cancellationToken);

            // Only the success flag is carried back, and any other content of the API response is
            // dropped.
            return new RegisterPushDetailsResponse(registerPushNotificationResponse.Success);
        }
    }
}
