namespace BraraRen.Mobile.Core.Services.Account;

using System.Threading;
using System.Threading.Tasks;
using BraraRen.ApiClient;
using BraraRen.DTO.Account;

/// <summary>
/// Describes a service that can handle account registration and deactivation.
/// </summary>
public interface IAccountService
{
    /// <summary>
    /// Creates an account.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <param name="canceller">A token used to cancel.</param>
    /// <returns>The API's response.</returns>
    Task<CreateAccountResponseDTO> CreateAccount(
        CreateAccountRequestDTO request,
        CancellationToken canceller = default);

    /// <summary>
    /// Deactivates an account.
    /// </summary>
    /// <param name="canceller">A token used to cancel.</param>
    /// <returns>The API's response.</returns>
    Task<DeactivateAccountResponseDTO> DeactivateAccount(
        CancellationToken canceller = default);

    /// <summary>
    /// Deactivates an account; a soft delete only deactivates it, so it can be reactivated.
    /// </summary>
    Task<DeactivateAccountResponseDTO> DeactivateAccount(
        bool softDelete,
        CancellationToken canceller = default);
}
