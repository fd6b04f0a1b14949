/*
 * Describes an item that can be ordered: a qualified identifier, a name, a source, a source
 * identifier and an order item kind.
 */
using ShoppingApi.Shared.Enum;

namespace BraraRen.DTO.Markers
{
    public interface IProcurable
    {
        string QualifiedIdentifier { get; }

        string Name { get; }

        string Source { get; }
        string SourceIdentifier { get; }

        OrderItemKind Kind { get; }
    }
}
