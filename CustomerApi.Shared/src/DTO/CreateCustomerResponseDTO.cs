/*
 * Pairs a list of token actions, empty by default, with an optional customer profile.
 */
using System.Collections.Generic;

namespace CustomerApi.Shared.DTO;

public class CreateCustomerResponseDTO
{
    public IList<ITokenAction> Actions { get; set; } = new List<ITokenAction>();

    public CustomerProfileDTO? Customer { get; set; }
}
