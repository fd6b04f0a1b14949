/*
 * Carries a postal address as plain strings, without the latitude and longitude held by
 * OrderAddressDTO.
 */
namespace ShoppingApi.Shared.DTO.Order;

public class AddressOnlyDTO
{
    public string Line1 { get; set; }

    public string Line2 { get; set; }

    public string Line3 { get; set; }

    public string Suburb { get; set; }

    public string Postcode { get; set; }

    public string StateOrProvince { get; set; }

    public string Country { get; set; }
}
