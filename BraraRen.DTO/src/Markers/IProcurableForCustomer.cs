using NodaTime;

namespace BraraRen.DTO.Markers;

/// <summary>
/// Represents a marker interface that is applied to procurables (objects that confer the right to procure some set of things over some period of time) to indicate they are for use on a customer.
/// </summary>
public interface IProcurableForCustomer : IProcurable
{
    /// <summary>
    /// Gets the ID of the customer to which this procurable relates.
    /// </summary>
    /// <remarks>
    /// Note that this value is not actually communicated with server requests. Instead server endpoints are expected to determine the customer to which this applies based upon the caller's requestor ID.
    /// </remarks>
    string CustomerId { get; }
}
