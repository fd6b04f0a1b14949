/*
 * Record with no members, so a logout response carries no data.
 */
namespace BraraRen.Mobile.Core.Services.Core.Login.Models;

public record LogOutResponse
{
}
