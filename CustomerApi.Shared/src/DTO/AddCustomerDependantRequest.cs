/*
 * Carries one customer id and its dependant ids; the default set drops duplicate ids.
 */
using System.Collections.Generic;

namespace CustomerApi.Shared.DTO;

public class AddCustomerDependantRequest
{
    public string CustomerId { get; set; }

    public ICollection<string> CustomerDependantIds { get; set; } = new HashSet<string>();
}
