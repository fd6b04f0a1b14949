/*
 * Records for a device details submission; a null DeviceDetails tells UserService to collect the
 * full details itself.
 */
using BraraRen.DTO.Device;
using BraraRen.Mobile.Core.Services.Core.DeviceDetails;

namespace BraraRen.Mobile.Core.Services.User.Operations;

public record SubmitDeviceDetailsRequest(DeviceDetailsDTO? DeviceDetails);

public record SubmitDeviceDetailsResponse(SubmitDeviceDetailOutcomeKind Outcome);
