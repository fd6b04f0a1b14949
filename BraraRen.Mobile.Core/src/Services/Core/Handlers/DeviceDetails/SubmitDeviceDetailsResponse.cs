/*
 * Carries only the submission outcome, as a SubmitDeviceDetailOutcomeKind value.
 */
namespace BraraRen.Mobile.Core.Services.Core.Handlers.DeviceDetails;

public record SubmitDeviceDetailsResponse(SubmitDeviceDetailOutcomeKind Outcome);
