/*
 * Declares the two calls on the customer's preference list, one to read it and one to save it;
 * both require a cancellation token, which has no default.
 */
namespace BraraRen.Mobile.Core.Services.CustomerPreferences
{
    using System.Threading;
    using System.Threading.Tasks;
    using CustomerApi.Shared.DTO;

    /// <summary>
    /// Describes the customer preference service
    /// </summary>
    public interface ICustomerPreferenceService
    {
        Task<GetCustomerPreferenceListResponseDTO> GetCustomerPreferenceList(GetCustomerPreferenceListRequestDTO request, CancellationToken canceller);

        Task<SetCustomerPreferenceListResponseDTO> SetCustomerPreferenceList(SetCustomerPreferenceListRequestDTO request, CancellationToken canceller);
    }
}
