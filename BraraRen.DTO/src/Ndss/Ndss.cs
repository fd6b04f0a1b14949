using System.Collections.Generic;
using CustomerApi.Shared.DTO;

namespace BraraRen.DTO.Ndss
{
    /// <summary>
    /// Shows available NDSS products for current customer
    /// </summary>
    public record GetNdssProductListRequestDTO();

    /// <summary>
    /// List of products for current customer
    /// </summary>
    public record GetNdssProductListResponseDTO
    {

        /// <summary>
        /// Starts empty, so an empty list means no qualifying products.
        /// </summary>
        public List<CustomerProductDTO> Products { get; set; } = new();
    }

    public record SetNdssNumberRequestDTO
    {

        /// <summary>
        /// Optional and nullable; the request may leave it unset.
        /// </summary>
        public string? CustomerId { get; set; }

        /// <summary>
        /// NDSS number.
        /// </summary>
        public string? NdssNumber { get; set; }
    }

    public record SetNdssNumberResponseDTO
    {
        /// <summary>
        /// Reports only whether the number was registered; no reason is returned on failure.
        /// </summary>
        public bool Success { get; set; }
    }

}
