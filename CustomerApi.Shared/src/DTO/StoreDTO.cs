/*
 * Gives a store's id and enabled flag along with its name, email and phone.
 */
namespace CustomerApi.Shared.DTO;

public class StoreDTO
{
    public string StoreId { get; set; }

    public bool Enabled { get; set; }

    public string Email { get; set; }

    public string Name { get; set; }

    public string Phone { get; set; }
}
