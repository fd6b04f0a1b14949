/*
 * Declares a Refit interface for customer prescriptions, from which Refit generates the client.
 * Each method sends a POST with its request DTO as the body and returns the matching response DTO.
 */
using BraraRen.DTO.Prescription;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    /// <summary>
    /// The attribute names only the Bearer scheme; the token itself has to come from client
    /// configuration, such as Refit's authorization header value getter.
    /// </summary>
    [Headers("Authorization: Bearer")]
    public interface IPrescriptionApi
    {
        /// <summary>
        /// Archive, remove and restore are three distinct calls; restore is the counterpart to
        /// archive.
        /// </summary>
        [Post("/archive-customer-prescription")]
        Task<ArchiveCustomerPrescriptionResponseDTO> ArchiveCustomerPrescription(ArchiveCustomerPrescriptionRequestDTO request, CancellationToken canceller = default);

        /// <summary>
        /// A caller can pass the cancellation token to abort the HTTP request; when it is omitted,
        /// it defaults to none.
        /// </summary>
        [Post("/remove-customer-prescription")]
        Task<RemoveCustomerPrescriptionResponseDTO> RemoveCustomerPrescription(RemoveCustomerPrescriptionRequestDTO request, CancellationToken canceller = default);

        [Post("/restore-customer-prescription")]
        Task<RestoreCustomerPrescriptionResponseDTO> RestoreCustomerPrescription(RestoreCustomerPrescriptionRequestDTO request, CancellationToken canceller = default);

        /// <summary>
        /// Retrieval also uses POST, so the query criteria travel in the request DTO body rather
        /// than the URL.
        /// </summary>
        [Post("/get-customer-prescriptions")]
        Task<GetCustomerPrescriptionsResponseDTO> GetCustomerPrescriptions(GetCustomerPrescriptionsRequestDTO request, CancellationToken canceller = default);

        [Post("/set-customer-prescription-group-options")]
        Task<SetCustomerPrescriptionGroupOptionsResponseDTO> SetCustomerPrescriptionGroupOptions(SetCustomerPrescriptionGroupOptionsRequestDTO request, CancellationToken canceller = default);

        /// <summary>
        /// Sets ASL visibility from the prescription side; IActiveScriptListApi has its own
        /// script-visibility call.
        /// </summary>
        [Post("/set-customer-prescription-asl-visibility")]
        Task<SetCustomerPrescriptionAslVisibilityResponseDTO> SetCustomerPrescriptionAslVisibility(SetCustomerPrescriptionAslVisibilityRequestDTO request, CancellationToken canceller = default);
    }
}
