/*
 * Sends the device's details to the user API for a logged-in user, filling them from the device
 * detail provider when the request carries none. Dependencies are held as Lazy values and resolved
 * only when a property is first read inside Handle. When the user is not logged in, it returns
 * NotSubmitted without touching the provider or the API. Otherwise it returns Submitted once the
 * update call has completed.
 */
using BraraRen.ApiClient;
using BraraRen.DTO.Device;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Handlers.Abstractions;
using BraraRen.Mobile.Core.Services.Core.Authentication;
using BraraRen.Mobile.Core.Services.Core.DeviceDetails;
using Serilog;

namespace BraraRen.Mobile.Core.Services.Core.Handlers.DeviceDetails;

public class SubmitDeviceDetailsDetailsHandler
    : HandlerBase<SubmitDeviceDetailsDetailsHandler, SubmitDeviceDetailsRequest, SubmitDeviceDetailsResponse>
{
    private readonly Lazy<IAuthenticationService> _authenticationServiceFactory;
    private readonly Lazy<IRefitApiFactory<IUserApi>> _userApiFactory;
    private readonly Lazy<IDeviceDetailProvider> _deviceDetailProviderFactory;

    protected IAuthenticationService AuthenticationService => _authenticationServiceFactory.Value;
    protected IRefitApiFactory<IUserApi> UserApiFactory => _userApiFactory.Value;
    protected IDeviceDetailProvider DeviceDetailProvider => _deviceDetailProviderFactory.Value;

    public SubmitDeviceDetailsDetailsHandler(
        Lazy<ILogger> loggerFactory,
        Lazy<IAuthenticationService> authenticationServiceFactory,
        Lazy<IRefitApiFactory<IUserApi>> userApiFactory,
        Lazy<IDeviceDetailProvider> deviceDetailProviderFactory
    ) : base(loggerFactory)
    {
        _authenticationServiceFactory = authenticationServiceFactory;
        _userApiFactory = userApiFactory;
        _deviceDetailProviderFactory = deviceDetailProviderFactory;
    }

    public override async Task<SubmitDeviceDetailsResponse> Handle(SubmitDeviceDetailsRequest request, CancellationToken cancellationToken)
    {
        // The login check runs first, so the provider and the user API factory are never resolved
        // for a logged-out user.
        var isLoggedIn = await AuthenticationService.IsLoggedIn(true);

        if (!isLoggedIn)
        {
            Logger.Information("Will not submit device details because user is not logged in");

            return new SubmitDeviceDetailsResponse(SubmitDeviceDetailOutcomeKind.NotSubmitted);
        }

        if (request.DeviceDetails is null)
        {
            // The record copy made with 'with' replaces only the local request, so the caller's
            // request object keeps its null DeviceDetails.
            request = request with
            {
                DeviceDetails = DeviceDetailProvider.GetDeviceDetails()
            };
        }

        // The null-forgiving operator only silences the compiler; whatever the provider returned
        // is sent as it is.
        var updateDeviceDetailsRequest = new UpdateDeviceDetailsRequestDTO
        {
            DeviceDetails = request.DeviceDetails!
        };

        var api = UserApiFactory.Api;

        // Any exception from the API call propagates out of Handle, so Submitted is returned only
        // after the call finishes without throwing.
        await api.UpdateDeviceDetails(updateDeviceDetailsRequest, cancellationToken);

        Logger.Information("Submitted device details for logged in user");

        return new SubmitDeviceDetailsResponse(SubmitDeviceDetailOutcomeKind.Submitted);
    }
}
