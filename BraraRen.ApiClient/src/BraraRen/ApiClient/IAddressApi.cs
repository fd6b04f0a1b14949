/*
 * Refit client for address lookup: one POST gets address suggestions and the other gets place
 * details, each returning its deserialized response DTO.
 */
using BraraRen.ApiClient.Base;
using Refit;
using BraraRen.DTO.Address;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    public interface IAddressApi : IAuthenticatedApi
    {
        [Post("/get-address-suggestion")]
        Task<GetAddressSuggestionResponseDTO> GetAddressSuggestion(GetAddressSuggestionRequestDTO request, CancellationToken canceller = default);

        [Post("/get-place-details")]
        Task<GetPlaceDetailsResponseDTO> GetPlaceDetails(GetPlaceDetailsRequestDTO request, CancellationToken canceller = default);
    }
}
