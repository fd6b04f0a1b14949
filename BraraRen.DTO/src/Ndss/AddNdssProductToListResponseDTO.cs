/*
 * Reports whether adding succeeded, alongside a shared CustomerProductDTO for the product.
 */
using CustomerApi.Shared.DTO;

namespace BraraRen.DTO.Ndss;

public record AddNdssProductToListResponseDTO
{
    public bool Success { get; set; }

    public CustomerProductDTO Product { get; set; }
}
