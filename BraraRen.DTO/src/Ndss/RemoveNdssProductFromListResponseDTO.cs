/*
 * Reports only whether the removal succeeded and returns no product.
 */
namespace BraraRen.DTO.Ndss;

public record RemoveNdssProductFromListResponseDTO
{
    public bool Success { get; set; }
}
