/*
 * Names a customer and the product identifier to remove; unlike the add request, it sends no name.
 */
namespace BraraRen.DTO.Ndss;

public record RemoveNdssProductFromListRequestDTO
{
    public string CustomerId { get; set; }

    public string Identifier { get; set; }
}
