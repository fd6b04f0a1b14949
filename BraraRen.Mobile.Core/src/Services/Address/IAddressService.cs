namespace BraraRen.Mobile.Core.Services.Address;

using System.Threading;
using System.Threading.Tasks;
using BraraRen.ApiClient;
using BraraRen.DTO.Address;

/// <summary>
/// Describes the mobile-side address service.
/// </summary>
public interface IAddressService
{
    /// <summary>
    /// Gets address suggestions from the API.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <param name="canceller">A token used to cancel.</param>
    /// <returns>The API response with reply type.</returns>
    Task<GetAddressSuggestionResponseDTO> GetAddressSuggestion(GetAddressSuggestionRequestDTO request, CancellationToken canceller = default);

    /// <summary>
    /// Retrieves detailed information about a place from the API.
    /// </summary>
    /// <param name="request">The request with the address reference string.</param>
    /// <param name="canceller">A token used to cancel.</param>
    /// <returns>The API response with the address and reply type.</returns>
    Task<GetPlaceDetailsResponseDTO> GetPlaceDetails(GetPlaceDetailsRequestDTO request, CancellationToken canceller = default);
}
