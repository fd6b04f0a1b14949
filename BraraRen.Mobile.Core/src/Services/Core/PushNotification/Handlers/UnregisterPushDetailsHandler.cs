/*
 * Unregisters a push token for this device through the user API. `Handle` takes the device
 * identifier from the device detail provider and adds the token and reason from the request.
 * Unlike registration, it sends no platform or device type and reads nothing back from the API
 * call. Dependencies are `Lazy` factories resolved on first use inside `Handle`.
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
    public class UnregisterPushDetailsHandler : HandlerBase<UnregisterPushDetailsHandler, UnregisterPushDetailsRequest, UnregisterPushDetailsResponse>
    {
        private readonly Lazy<IRefitApiFactory<IUserApi>> _userApiFactory;
        private readonly Lazy<IDeviceDetailProvider> _deviceDetailProviderFactory;
        protected IUserApi UserApi => _userApiFactory.Value.Api;
        /// <summary>
        /// The provider is only created when `Handle` first reads it, so constructing the handler
        /// does no device work.
        /// </summary>
        protected IDeviceDetailProvider DeviceDetailProvider => _deviceDetailProviderFactory.Value;

        public UnregisterPushDetailsHandler(Lazy<ILogger> loggerFactory, Lazy<IRefitApiFactory<IUserApi>> userApiFactory, Lazy<IDeviceDetailProvider> deviceDetailProviderFactory) : base(loggerFactory)
        {
            _userApiFactory = userApiFactory;
            _deviceDetailProviderFactory = deviceDetailProviderFactory;
        }

        public override async Task<UnregisterPushDetailsResponse> Handle(UnregisterPushDetailsRequest request, CancellationToken cancellationToken)
        {
            var deviceDetails = DeviceDetailProvider.GetDeviceDetails();

            // The awaited result is discarded, so the handler does not inspect whether the server
            // reported success.
            await UserApi.UnregisterPushToken(new UnregisterPushTokenRequestDTO
            {
                DeviceIdentifier = deviceDetails.DeviceIdentifier,
                PushToken = request.PushToken,
                Reason = request.Reason
            }, cancellationToken);

            // An empty response here means only that the call completed without throwing;
            // exceptions from the API propagate to the caller.
            return new UnregisterPushDetailsResponse();
        }
    }
}
