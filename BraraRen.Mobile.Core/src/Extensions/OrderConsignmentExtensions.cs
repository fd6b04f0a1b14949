/*
 * Checks and copies the contact and address fields of an OrderConsignment. Contact details are
 * valid only when all four are non-blank, and the update methods overwrite the fields in place
 * from a contact-details or address source.
 */
namespace BraraRen.Mobile.Core.Extensions;

public static class OrderConsignmentExtensions
{
    public static bool ContactDetailsAreValid(this OrderConsignment? x)
    {
        if (x is null)
        {
            return false;
        }
            
        // Whitespace-only values count as missing; the format of the phone number and email is not
        // checked.
        return !string.IsNullOrWhiteSpace(x.FamilyName) &&
               !string.IsNullOrWhiteSpace(x.GivenName) &&
               !string.IsNullOrWhiteSpace(x.Phone) &&
               !string.IsNullOrWhiteSpace(x.Email);
    }

    public static void UpdateContactDetails(this OrderConsignment consignment, ContactDetailsOnly contactDetails)
    {
        consignment.GivenName = contactDetails.GivenName;
        consignment.FamilyName = contactDetails.FamilyName;
        consignment.Email = contactDetails.Email;
        consignment.Phone = contactDetails.Phone;
    }

    /// <summary>
    /// Every listed field is overwritten with the source value, even when that value is empty.
    /// </summary>
    public static void UpdateAddress(this OrderConsignment consignment, CustomerAddressDTO address)
    {
        consignment.Line1 = address.Line1;
        consignment.Line2 = address.Line2;
        consignment.Line3 = address.Line3;
        consignment.Lat = address.Lat;
        consignment.Lng = address.Lng;
        // The names differ between the two types: Suburb maps to Locality and StateOrProvince to
        // Region.
        consignment.Locality = address.Suburb;
        consignment.Postcode = address.Postcode;
        consignment.Region = address.StateOrProvince;
        consignment.Country = address.Country;
        consignment.Label = address.Label;
    }
}
