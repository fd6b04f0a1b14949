/*
 * Holds one address with optional coordinates and builds display text from its parts.
 */
using System.Linq;
using System.Runtime.CompilerServices;

namespace BraraRen.DTO.Address;

public class AddressDTO
{
    /// <summary>
    /// Each new instance gets a fresh GUID string unless one is assigned.
    /// </summary>
    public string Id { get; set; } = Guid.NewGuid().ToString();
    public string? GooglePlaceId { get; set; }
    public string? Country { get; set; }
    public decimal? Lat { get; set; }
    public string? Line1 { get; set; }
    public string? Line2 { get; set; }
    public string? Line3 { get; set; }
    public decimal? Lng { get; set; }
    public string? Postcode { get; set; }
    public string? StateOrProvince { get; set; }
    public string? Suburb { get; set; }
    public string? Label { get; set; }

    /// <summary>
    /// Gives Line3, then Line2 above Line1, then locality; Trim removes the joining CRLF when
    /// either line is empty, and blank entries are dropped. For example, only Line1 "1 Main St" and
    /// Suburb "Kew" gives two lines.
    /// </summary>
    public string FormattedDescription => string.Join(Environment.NewLine, new[]
    {
        Line3,
        $"{Line2}\r\n{Line1}".Trim(),
        $"{Suburb} {StateOrProvince} {Postcode}"
    }.Where(x => !string.IsNullOrWhiteSpace(x)));

    /// <summary>
    /// Always yields two lines, even when parts are empty, so missing parts leave blank or
    /// space-padded text.
    /// </summary>
    public string FormattedDescriptionWithoutLine2AndLine3 => string.Join(Environment.NewLine, new[]
    {
        (Line1 ?? "").Trim(),
        $"{Suburb} {StateOrProvince} {Postcode}"
    });
}
