/*
 * Builds a product key by joining the customer ID and the identifier with a colon.
 */
using CustomerApi.Shared.DTO;

namespace BraraRen.Mobile.Core.Screens.Scripts.Extensions;

public static class NdssProductExtensions
{
    public static string StableIdentifier(this CustomerProductDTO product)
        => $"{product.CustomerId}:{product.Identifier}";
}
