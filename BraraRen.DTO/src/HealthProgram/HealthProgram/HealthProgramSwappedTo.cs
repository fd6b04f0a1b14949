namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// A breadcrumb added to extension data giving the ids of the replacement health program instance
/// and the invitation that prompted the replacement. Using this breadcrumb, the customer will
/// be prompted and shown the new instance deliberately, rather than just swapping it in undetected.
/// </summary>
public record HealthProgramSwappedTo:ExtensionItemBase
{
	/// <summary>
	/// The invitation that prompted the replacement, as opposed to InstanceId, which is the new
	/// programme instance.
	/// </summary>
	public string InvitationId { get; set; }
	public string InstanceId { get; set; }
}
