/*
 * Immutable record that implements IProcurable from just a kind, name, source and source
 * identifier.
 */
using BraraRen.DTO.Markers;
using ShoppingApi.Shared.Enum;

namespace BraraRen.Mobile.Core.Services.Order
{
    public record ProcurableStub(OrderItemKind Kind, string Name, string Source, string SourceIdentifier)
        : IProcurable;
}
