/*
 * Two lightweight records implement procurable interfaces, and each builds a dot-separated
 * qualified identifier from its own fields.
 */
using BraraRen.DTO.Markers;
using ShoppingApi.Shared.Enum;
using System.Collections.Generic;

namespace BraraRen.Mobile.Core.Services.Order;

public record ProcurableForCustomerStub(OrderItemKind Kind, string Name, string Source, string SourceIdentifier, string CustomerId) : IProcurableForCustomer
{
    /// <summary>
    /// A null CustomerId becomes "self", e.g. (null, "rx", "42") gives "self.rx.42".
    /// </summary>
    string IProcurable.QualifiedIdentifier => $"{CustomerId ?? "self"}.{Source}.{SourceIdentifier}";
}

public record ProcurableScriptStub(OrderItemKind Kind, string Name, string Source, string SourceIdentifier, List<string> AvailableToOrderAt) : IProcurableWithAvailableToOrderAt
{
    /// <summary>
    /// Unlike the customer stub, this identifier has no customer prefix, e.g. "rx" and "42" give
    /// "rx.42".
    /// </summary>
    string IProcurable.QualifiedIdentifier => $"{Source}.{SourceIdentifier}";
}
