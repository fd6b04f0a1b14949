/*
 * MediatR request carrying an unregister reason, answered by an empty response record.
 */
using MediatR;

namespace BraraRen.Mobile.Core.Services.Core.Handlers.DeviceDetails;

public record UnregisterDeviceDetailsDetailsRequest(string Reason) : IRequest<UnregisterDeviceDetailsDetailsResponse>;
public record UnregisterDeviceDetailsDetailsResponse();
