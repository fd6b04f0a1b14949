using CustomerApi.Shared.DTO;

namespace BraraRen.DTO.Offers
{
    /// <remarks>
    /// NOTE!  DTOs within this project are shared with Salesforce and therefore changes are discouraged.  If changed, 
    /// breaking changes will need to be coordinated efforts between CXD, PC, and SFDC teams.
    /// </remarks>
    public record RemoveOfferRequestDTO : OfferOperationRequestDTO
    {
    }

    /// <remarks>
    /// NOTE!  DTOs within this project are shared with Salesforce and therefore changes are discouraged.  If changed, 
    /// breaking changes will need to be coordinated efforts between CXD, PC, and SFDC teams.
    /// </remarks>
    public record RemoveOfferResponseDTO : OfferOperationResponseDTO
    {
    }
}
