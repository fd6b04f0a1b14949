/*
 * A positional record holding whether a logout succeeded, with record value equality.
 */
#nullable enable
using System.Text.Json.Serialization;

namespace BraraRen.Mobile.Core.Services.Core.Authentication.Models
{
    public record LogoutResponse(bool Successful);
}
