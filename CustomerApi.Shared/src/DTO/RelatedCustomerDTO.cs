/*
 * Describes a customer linked to another, with the kind of link, contact and name details, an NDSS
 * number and a generic substitution preference.
 */
namespace CustomerApi.Shared.DTO;

public class RelatedCustomerDTO
{
    /// <summary>
    /// Kind of link held as free text rather than a fixed set.
    /// </summary>
    public string RelationshipKind { get; set; }
    public string CustomerId { get; set; }
    public string Email { get; set; }
    public string Gender { get; set; }
    public string GivenName { get; set; }
    public string NdssNumber { get; set; }
    public string OtherName { get; set; }
    public string Phone { get; set; }
    public bool PreferGenericSubstitution { get; set; }
    public string PreferredGivenName { get; set; }
    public string Surname { get; set; }
}
