/*
 * Carries a token and a ForWho value in a request to add that token to a list.
 */
using System.ComponentModel.DataAnnotations;

namespace BraraRen.DTO.TokenLookup;

public record AddTokenToListRequestDTO
{
    public string Token { get; set; }
    public string ForWho { get; set; }
}
