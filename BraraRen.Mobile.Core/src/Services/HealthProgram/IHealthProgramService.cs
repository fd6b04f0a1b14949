using BraraRen.DTO.HealthProgram.HealthProgram;
using BraraRen.DTO.HealthProgram.Measurement;

namespace BraraRen.Mobile.Core.Services.HealthProgram
{
	/// <summary>
	/// This service manages data preparation, API calls, and local cache management for
	/// activity in the Health Programs module.
	///
	/// Note that some methods in this API (namely, the Get methods) may be network calls (if
	/// otherwise conditioned on the parameters), which means callers should attempt to use the Get(Local|Cached) methods
	/// where possible before falling back to the more global, network-hitting methods.
	/// </summary>
	public interface IHealthProgramService
	{
		#region Invitation methods

		/// <summary>
		/// Determines if the specified health condition has an active "offer"
		/// which asks for a daily weight measurement (or, in the presence of progress
		/// tracker milestones, weekly measurements.)
		/// </summary>
		Task<GetCustomerHealthProgramInvitationResponse> GetCustomerHealthProgramInvitation(
			string invitationId, CancellationToken ct
		);

		/// <summary>
		/// Update the status of an 'invitation' offer.
		/// </summary>
		Task<SetCustomerInvitationResponseResponse> SetCustomerInvitationResponse(SetCustomerInvitationResponseRequest request, CancellationToken ct);

		#endregion

		/// <summary>
		/// Retrieves (from the network) a lightweight and global view of the programs
		/// that are currently available to the user, and their progress through those
		/// programs, as local "summaries".
		/// </summary>
		Task<GetCustomerHealthProgramSummaryResponse> FetchHealthProgramsSummary(GetCustomerHealthProgramSummaryRequest request, CancellationToken ct);

		/// <summary>
		/// Retrieves from the cache a previously networked <see cref="HealthProgramSummary" />
		/// for a health program. If the data is not cached, this method may throw a
		/// <see cref="KeyNotFoundException" />
		/// </summary>
		Task<GetCustomerHealthProgramDashboardResponse> GetCachedCustomerHealthProgramDashboard(
			string healthProgramInstanceId
		);

		/// <summary>
		/// Retrieves from the network the information needed to render an instance of the
		/// user's health program -- i.e. constructs our local <see cref="HealthProgramDashboard" />
		/// </summary>
		Task<GetCustomerHealthProgramDashboardResponse> FetchCustomerHealthProgramDashboard(
			GetCustomerHealthProgramDashboardRequest request, CancellationToken ct
		);

		/// <summary>
		/// Retrieves from the cache a network fetched selection of BraraRen.DTO.HealthProgram.Measurement.Remote.RemoteMeasurement
		/// (the type of which depends on the passed <paramref name="kind" />). If there
		/// are no measurements cached, or the kind of measurement is unknown, this method
		/// may throw.
		/// </summary>
		/// <remarks>
		/// This method may not consult the network for the requested kind of measurements,
		/// but it may read from a network-fetched cache.
		/// </remarks>
		Task<GetCustomerMeasurementsResponse> GetCachedCustomerMeasurements(string kind);

		/// <summary>
		/// Retrieves from the network a selection of BraraRen.DTO.HealthProgram.Measurement.Remote.RemoteMeasurement
		/// (the type of which depends on the passed <paramref name="kind" />). If the
		/// kind of measurement is unknown, this method may throw.
		/// </summary>
		Task<GetCustomerMeasurementsResponse> FetchCustomerMeasurements(string kind, CancellationToken ct);

		/// <summary>
		/// Retrieves from the network the oldest and youngest measurements (of the specified
		/// kind) that exist for the specified user.
		/// </summary>
		Task<GetEarliestAndLatestCustomerMeasurementsResponse> GetEarliestAndLatestCustomerMeasurements(GetEarliestAndLatestCustomerMeasurementsRequest request, CancellationToken ct);

		/// <summary>
		/// Publishes the specified local measurements to the backend.
		/// </summary>
		Task<AddCustomerMeasurementsResponse> AddMeasurements(AddCustomerMeasurementsRequest request, CancellationToken ct);

		/// <summary>
		/// Cache-only counterpart of FetchUserProgramContent, keyed by health program instance id;
		/// like the other GetCached methods it does not go to the network.
		/// </summary>
		Task<GetUserProgramContentResponse> GetCachedUserProgramContent(string healthProgramInstanceId);

		/// <summary>
		/// Network fetch of the content for one program instance; call GetCachedUserProgramContent
		/// first where a cached copy will do.
		/// </summary>
		Task<GetUserProgramContentResponse> FetchUserProgramContent(GetUserProgramContentRequest request, CancellationToken ct);

		/// <summary>
		/// Saves a network network-driven record to signal the completion of a specified piece
		/// of content.
		/// </summary>
		Task<RecordContentCompletionResponse> RecordContentCompletion(RecordContentCompletionRequest request, CancellationToken ct);

		/// <summary>
		/// Retrieves from the cache a previously network-fetched selection of <see cref="HealthProgramSummary" /> objects.
		/// </summary>
		Task<GetCustomerHealthProgramSummaryResponse> GetCachedHealthProgramsSummary();

		/// <summary>
		/// Returns no payload, so callers that need the new status must fetch the summary or
		/// dashboard again afterwards.
		/// </summary>
		Task SetCustomerHealthProgramStatus(SetCustomerHealthProgramStatusRequest request, CancellationToken ct);

		/// <summary>
		/// This method migrates a conflicted health program instance to be either weight management (if completed), or weight loss (if incomplete)
		/// </summary>
		Task<MigrateConflictedWeightProgramResponse> MigrateConflictedWeightProgram(MigrateConflictedWeightProgramRequest request, CancellationToken ct);

		/// <summary>
		/// Show the weight time travel dialogue for a specified instance id
		/// </summary>
		Task DoTimeTravelDialog(string instanceId, CancellationToken ct);
	}
}
