/*
 * Carries a customer id, plus the product identifier and name to add to that customer's list.
 */
namespace BraraRen.DTO.Ndss;

public record AddNdssProductToListRequestDTO
{
    public string CustomerId { get; set; }

    public string Identifier { get; set; }

    public string Name { get; set; }
}
