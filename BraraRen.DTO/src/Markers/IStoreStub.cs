/*
 * Minimal store reference: a required id and an optional name.
 */
namespace BraraRen.DTO.Markers
{
    public interface IStoreStub
    {
        string StoreId { get; }
        string? StoreName { get; }
    }
}
