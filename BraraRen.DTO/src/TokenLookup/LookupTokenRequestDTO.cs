/*
 * Request pairing a single token-or-URI string with a TokenIngestionMethod value.
 */
namespace BraraRen.DTO.TokenLookup;

public class LookupTokenRequestDTO
{
    public string TokenOrUri { get; set; }
    public TokenIngestionMethod IngestionMethod { get; set; }
}
