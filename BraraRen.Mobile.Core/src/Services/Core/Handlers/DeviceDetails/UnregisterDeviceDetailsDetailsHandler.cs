/*
 * Handles a request to unregister this device from the user API. If the user is not logged in, it
 * logs and returns an empty response without calling the API. Otherwise it sends the device
 * identifier from the device detail provider to UnregisterDeviceDetails. All collaborators are
 * wrapped in Lazy, so each is resolved only when Handle first reaches it. The API factory and
 * device provider are never resolved on the logged-out path.
 */
using BraraRen.ApiClient;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Handlers.Abstractions;
using BraraRen.Mobile.Core.Services.Core.Authentication;
using BraraRen.Mobile.Core.Services.Core.DeviceDetails;
using BraraRen.Mobile.Core.Services.Core.SessionId;
using BraraRen.DTO.Device;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.Core.Handlers.DeviceDetails
{
    public class UnregisterDeviceDetailsDetailsHandler : HandlerBase<UnregisterDeviceDetailsDetailsHandler, UnregisterDeviceDetailsDetailsRequest, UnregisterDeviceDetailsDetailsResponse>
    {
        private readonly Lazy<IAuthenticationService> _authenticationServiceFactory;
        private readonly Lazy<IRefitApiFactory<IUserApi>> _userApiFactory;
        private readonly Lazy<IDeviceDetailProvider> _deviceDetailProviderFactory;
        private readonly Lazy<ISessionIdProvider> _sessionIdProviderFactory;

        protected IAuthenticationService AuthenticationService => _authenticationServiceFactory.Value;
        protected IRefitApiFactory<IUserApi> UserApiFactory => _userApiFactory.Value;
        protected IDeviceDetailProvider DeviceDetailProvider => _deviceDetailProviderFactory.Value;
        protected ISessionIdProvider SessionIdProvider => _sessionIdProviderFactory.Value;

        public UnregisterDeviceDetailsDetailsHandler(
            Lazy<ILogger> loggerFactory,
            Lazy<IAuthenticationService> authenticationServiceFactory,
            Lazy<IRefitApiFactory<IUserApi>> userApiFactory,
            Lazy<IDeviceDetailProvider> deviceDetailProviderFactory,
            Lazy<ISessionIdProvider> sessionIdProviderFactory)
            : base(loggerFactory)
        {
            _authenticationServiceFactory = authenticationServiceFactory;
            _userApiFactory = userApiFactory;
            _deviceDetailProviderFactory = deviceDetailProviderFactory;
            _sessionIdProviderFactory = sessionIdProviderFactory;
        }

        public override async Task<UnregisterDeviceDetailsDetailsResponse> Handle(UnregisterDeviceDetailsDetailsRequest request, CancellationToken cancellationToken)
        {
            if (!await AuthenticationService.IsLoggedIn(true))
            {
                Logger.Information("Will not unregister device details because user is not logged in");
                return new UnregisterDeviceDetailsDetailsResponse();
            }

            var device = DeviceDetailProvider.GetDeviceDetails();
            // Exceptions from the API call are not caught here. They propagate out of Handle, and
            // the success log line below is not written.
            await UserApiFactory.Api.UnregisterDeviceDetails(new UnregisterDeviceRequestDTO()
            {
                DeviceIdentifier = device.DeviceIdentifier,
            }, cancellationToken);
            Logger.Information("Unregistered device details");

            // Both paths return the same empty response, so the caller cannot tell from it whether
            // an unregister call was made.
            return new UnregisterDeviceDetailsDetailsResponse();
        }
    }
}
