/*
 * A positional record that implements IProcurable from given values, joining Source and
 * SourceIdentifier with a dot.
 */
using BraraRen.DTO.Markers;

using ShoppingApi.Shared.Enum;

namespace BraraRen.Mobile.Core.Services.Order
{
	public record ProcurableStub(OrderItemKind Kind, string Name, string Source, string SourceIdentifier) : IProcurable
	{
		string IProcurable.QualifiedIdentifier => $"{Source}.{SourceIdentifier}";
	}
}
