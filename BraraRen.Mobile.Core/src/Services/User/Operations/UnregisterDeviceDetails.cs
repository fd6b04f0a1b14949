/*
 * Records for unregistering this device; the response carries no data.
 */
namespace BraraRen.Mobile.Core.Services.User.Operations;

public record UnregisterDeviceDetailsDetailsRequest(string Reason);

public record UnregisterDeviceDetailsDetailsResponse();
