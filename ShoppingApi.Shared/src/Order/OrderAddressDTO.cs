#nullable enable

namespace ShoppingApi.Shared.DTO.Order;

/// <summary>
/// Shared address fields for order parties; Lat and Lng are null when no coordinates are known.
/// </summary>
public class OrderAddressDTO
{
    /// <summary>
    /// Avoid using Australia as a default value when mapping to aggregates. Set null when empty.
    /// </summary>
    public string Country { get; set; }

    public decimal? Lat { get; set; }

    public string Line1 { get; set; }

    public string Line2 { get; set; }

    public string Line3 { get; set; }

    public decimal? Lng { get; set; }

    public string Postcode { get; set; }

    public string StateOrProvince { get; set; }

    public string Suburb { get; set; }
}
