using System.Collections.Generic;
using CustomerApi.Shared.DTO;

namespace BraraRen.DTO.Offers
{
    /// <remarks>
    /// NOTE!  DTOs within this project are shared with Salesforce and therefore changes are discouraged.  If changed, 
    /// breaking changes will need to be coordinated efforts between CXD, PC, and SFDC teams.
    /// </remarks>
    public record GetOffersRequestDTO
    {
    }
    
    /// <remarks>
    /// NOTE!  DTOs within this project are shared with Salesforce and therefore changes are discouraged.  If changed, 
    /// breaking changes will need to be coordinated efforts between CXD, PC, and SFDC teams.
    /// </remarks>
    public record GetOffersResponseDTO
    {
        /// <summary>
        /// Starts empty, so a response with no offers gives an empty list rather than null unless
        /// null is assigned.
        /// </summary>
        public List<CustomerOfferDTO> Offers { get; set; } = new();
    }
}
