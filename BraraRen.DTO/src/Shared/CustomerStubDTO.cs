/*
 * Plain settable record describing a customer linked to the caller, with identity, contact and
 * preference fields.
 */
namespace BraraRen.DTO.Shared;

public record CustomerStubDTO
{
  public CustomerRelationshipKind RelationshipKind { get; set; }
  public string CustomerId { get; set; }
  public string GivenName { get; set; }
  public string OtherName { get; set; }
  public string PreferredGivenName { get; set; }
  public string Surname { get; set; }
  /// <summary>
  /// Nullable, so an unknown birth date is represented as null rather than a default date.
  /// </summary>
  public DateTime? DateOfBirth { get; set; }
  public string Gender { get; set; }
  public bool PrefersGenerics { get; set; }
  public string Email { get; set; }
  public string Phone { get; set; }
  public string NdssNumber { get; set; }
}
