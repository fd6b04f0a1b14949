/*
 * Declares a Refit client for health-program endpoints: Refit builds the implementation at
 * runtime, and each method serializes its request object as the body of an HTTP POST to the route
 * in its attribute, then deserializes the reply into the type its task returns. Routes are
 * relative, so they resolve against the base address the client is created with. Each method
 * passes its CancellationToken to the HTTP call, so cancelling the token abandons that request.
 * The methods keep no shared state in this interface.
 */
using BraraRen.ApiClient.Base;
using Refit;
using BraraRen.DTO.HealthProgram.HealthProgram;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    /// <summary>
    /// Extends IAuthenticatedApi, so a client generated from this interface also carries every
    /// member that base declares.
    /// </summary>
    public interface IHealthProgramApi : IAuthenticatedApi
    {
        /// <summary>
        /// A failed HTTP status surfaces as an exception from the awaited task rather than as a
        /// response object, which is Refit's default behaviour.
        /// </summary>
        [Post("/GetCustomerHealthProgramInvitationResponse")]
        Task<SetCustomerInvitationResponseResponse> SetCustomerInvitationResponse(
            [Body] SetCustomerInvitationResponseRequest request, CancellationToken canceller);

        [Post("/GetCustomerHealthProgramInvitation")]
        Task<GetCustomerHealthProgramInvitationResponse> GetCustomerHealthProgramInvitation(
            [Body] GetCustomerHealthProgramInvitationRequest request, CancellationToken canceller);
        
        [Post("/GetCustomerHealthProgramsSummary")]
        Task<GetCustomerHealthProgramSummaryResponse> GetCustomerHealthProgramsSummary(
            [Body] GetCustomerHealthProgramSummaryRequest request, CancellationToken canceller);

        [Post("/GetCustomerHealthProgramDashboard")]
        Task<GetCustomerHealthProgramDashboardResponse> GetCustomerHealthProgramDashboard(
            [Body] GetCustomerHealthProgramDashboardRequest request, CancellationToken canceller);

        /// <summary>
        /// The measurement DTOs are written relative to the BraraRen namespace because only the
        /// HealthProgram.HealthProgram namespace is imported at the top.
        /// </summary>
        [Post("/GetCustomerMeasurements")]
        Task<DTO.HealthProgram.Measurement.GetCustomerMeasurementsResponse> GetCustomerMeasurements(
            [Body] DTO.HealthProgram.Measurement.GetCustomerMeasurementsRequest request, CancellationToken canceller);

        [Post("/GetEarliestAndLatestCustomerMeasurements")]
        Task<DTO.HealthProgram.Measurement.GetEarliestAndLatestCustomerMeasurementsResponse> GetEarliestAndLatestCustomerMeasurements(
            [Body] DTO.HealthProgram.Measurement.GetEarliestAndLatestCustomerMeasurementsRequest request, CancellationToken canceller);

        /// <summary>
        /// Sends all measurements in one request body, so one POST carries the whole batch.
        /// </summary>
        [Post("/AddMeasurements")]
        Task<DTO.HealthProgram.Measurement.AddCustomerMeasurementsResponse> AddMeasurements(
            [Body] DTO.HealthProgram.Measurement.AddCustomerMeasurementsRequest request, CancellationToken canceller);

        [Post("/GetUserProgramContent")]
        Task<GetUserProgramContentResponse> GetUserProgramContent(
            [Body] GetUserProgramContentRequest request, CancellationToken canceller);

        [Post("/RecordContentCompletion")]
        Task<RecordContentCompletionResponse> RecordContentCompletion(
            [Body] RecordContentCompletionRequest request, CancellationToken canceller);
        
        [Post("/SetTimeTravel")]
        Task<SetCustomerHealthProgramTimeTravelResponse> SetTimeTravel(
            [Body] SetCustomerHealthProgramTimeTravelRequest request, CancellationToken canceller);

        [Post("/SetCustomerHealthProgramStatus")]
        Task<SetCustomerHealthProgramStatusResponse> SetCustomerHealthProgramStatus(
            [Body] SetCustomerHealthProgramStatusRequest request, CancellationToken canceller);

        /// <summary>
        /// Like every endpoint here, this uses POST with a body even where the name suggests a
        /// change of stored data.
        /// </summary>
        [Post("/MigrateConflictedWeightProgram")]
        Task<MigrateConflictedWeightProgramResponse> MigrateConflictedWeightProgram(
            [Body] MigrateConflictedWeightProgramRequest request, CancellationToken canceller);
    }
}
