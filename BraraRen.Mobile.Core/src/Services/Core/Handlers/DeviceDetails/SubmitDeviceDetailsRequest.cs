/*
 * Wraps one DeviceDetailsDTO as a request whose typed response is SubmitDeviceDetailsResponse.
 */
using BraraRen.DTO.Device;

namespace BraraRen.Mobile.Core.Services.Core.Handlers.DeviceDetails;

public record SubmitDeviceDetailsRequest(DeviceDetailsDTO DeviceDetails) : IRequest<SubmitDeviceDetailsResponse>;
