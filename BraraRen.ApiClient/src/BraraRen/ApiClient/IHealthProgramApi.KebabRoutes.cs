/*
 * Refit client for customer health programs: invitations and the customer's response, program
 * summary and dashboard, measurements, program content and completion, time travel, program status
 * and weight program migration. Every method POSTs its request object as the body to a kebab-case
 * route and returns the reply deserialized into the matching response type from the three DTO
 * namespaces imported above. Each call takes an optional CancellationToken that Refit hands to the
 * HTTP request.
 */
using BraraRen.ApiClient.Base;
using BraraRen.DTO.HealthProgram;
using BraraRen.DTO.HealthProgram.HealthProgram;
using BraraRen.DTO.HealthProgram.Measurement;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    public interface IHealthProgramApi : IAuthenticatedApi
    {
        [Post("/set-customer-invitation-response")]
        Task<SetCustomerInvitationResponseResponse> SetCustomerInvitationResponse(SetCustomerInvitationResponseRequest request, CancellationToken canceller = default);

        [Post("/get-customer-health-program-invitation")]
        Task<GetCustomerHealthProgramInvitationResponse> GetCustomerHealthProgramInvitation(GetCustomerHealthProgramInvitationRequest request, CancellationToken canceller = default);

        /// <summary>
        /// The route says summary in the singular while the method name uses the plural; only the
        /// route string decides which endpoint is called.
        /// </summary>
        [Post("/get-customer-health-program-summary")]
        Task<GetCustomerHealthProgramSummaryResponse> GetCustomerHealthProgramsSummary(GetCustomerHealthProgramSummaryRequest request, CancellationToken canceller = default);

        [Post("/get-customer-health-program-dashboard")]
        Task<GetCustomerHealthProgramDashboardResponse> GetCustomerHealthProgramDashboard(GetCustomerHealthProgramDashboardRequest request, CancellationToken canceller = default);

        [Post("/get-customer-measurements")]
        Task<GetCustomerMeasurementsResponse> GetCustomerMeasurements(GetCustomerMeasurementsRequest request, CancellationToken canceller = default);

        [Post("/get-earliest-and-latest-customer-measurements")]
        Task<GetEarliestAndLatestCustomerMeasurementsResponse> GetEarliestAndLatestCustomerMeasurements(GetEarliestAndLatestCustomerMeasurementsRequest request, CancellationToken canceller = default);

        /// <summary>
        /// The method name AddMeasurements differs from the add-customer-measurements route.
        /// Callers use the method name, while the server sees only the route, so renaming the
        /// method leaves the request unchanged.
        /// </summary>
        [Post("/add-customer-measurements")]
        Task<AddCustomerMeasurementsResponse> AddMeasurements(AddCustomerMeasurementsRequest request, CancellationToken canceller = default);

        [Post("/get-user-program-content")]
        Task<GetUserProgramContentResponse> GetUserProgramContent(GetUserProgramContentRequest request, CancellationToken canceller = default);

        [Post("/record-content-completion")]
        Task<RecordContentCompletionResponse> RecordContentCompletion(RecordContentCompletionRequest request, CancellationToken canceller = default);

        [Post("/set-time-travel")]
        Task<SetCustomerHealthProgramTimeTravelResponse> SetTimeTravel(SetCustomerHealthProgramTimeTravelRequest request, CancellationToken canceller = default);

        [Post("/set-customer-health-program-status")]
        Task<SetCustomerHealthProgramStatusResponse> SetCustomerHealthProgramStatus(SetCustomerHealthProgramStatusRequest request, CancellationToken canceller = default);

        [Post("/migrate-conflicted-weight-program")]
        Task<MigrateConflictedWeightProgramResponse> MigrateConflictedWeightProgram(MigrateConflictedWeightProgramRequest request, CancellationToken canceller = default);
    }
}
