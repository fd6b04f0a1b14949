/*
 * Holds three required strings; null! only silences nullable warnings and does not stop null.
 */
#nullable enable
namespace CustomerApi.Shared.DTO;
public class AddCustomerMessageRequestDTO
{
    public string BraraRenId { get; set; } = null!;
    public string StoreId { get; set; } = null!;
    public string Message { get; set; } = null!;
}
