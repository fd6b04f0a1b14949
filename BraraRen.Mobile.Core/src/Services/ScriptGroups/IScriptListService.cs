/*
 * Declares prescription list operations: fetching with or without the cache, archiving, removing
 * and restoring a prescription, setting group options and ASL visibility, plus reading the cached
 * list, a cached sort setting and an early-reorder check.
 */
namespace BraraRen.Mobile.Core.Services.ScriptGroups
{
	public interface IScriptListService
	{
		Task<GetCustomerPrescriptionsResponseDTO> FetchCustomerPrescriptions(GetCustomerPrescriptionsRequestDTO request, CancellationToken canceller);
		/// <summary>
		/// Shares request and response types with FetchCustomerPrescriptions, so callers can swap
		/// one call for the other.
		/// </summary>
		Task<GetCustomerPrescriptionsResponseDTO> FetchCustomerPrescriptionsWithoutCache(GetCustomerPrescriptionsRequestDTO request, CancellationToken canceller);
		Task<ArchiveCustomerPrescriptionResponseDTO> ArchiveCustomerPrescription(ArchiveCustomerPrescriptionRequestDTO request, CancellationToken canceller);
		Task<RemoveCustomerPrescriptionResponseDTO> RemoveCustomerPrescription(RemoveCustomerPrescriptionRequestDTO request, CancellationToken canceller);
		Task<RestoreCustomerPrescriptionResponseDTO> RestoreCustomerPrescription(RestoreCustomerPrescriptionRequestDTO request, CancellationToken canceller);
		Task<SetCustomerPrescriptionGroupOptionsResponseDTO> SetCustomerPrescriptionGroupOptions(SetCustomerPrescriptionGroupOptionsRequestDTO request, CancellationToken canceller);
		Task<SetCustomerPrescriptionAslVisibilityResponseDTO> SetCustomerPrescriptionAslVisibility(SetCustomerPrescriptionAslVisibilityRequestDTO request, CancellationToken canceller);

		Task<GetCustomerPrescriptionsResponseDTO> GetCachedCustomerPrescriptions();
		Task SetCachedScriptListSort(string sortBy);
		Task<string> GetCachedScriptListSort();
		/// <summary>
		/// maybeAsAt is an optional LocalDate; leaving it null lets the implementation choose the
		/// reference date.
		/// </summary>
		Task<bool> ScriptIsEarlyForReorder(string prescriptionId, LocalDate? maybeAsAt = null);
	}
}
