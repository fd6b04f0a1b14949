/*
 * Request to redeem a code, sent together with an Origin string.
 */
using System.ComponentModel.DataAnnotations;

namespace BraraRen.DTO.User;

public record RedeemTokenRequestDTO
{
    public string Code { get; set; }
    public string Origin { get; set; }
}
