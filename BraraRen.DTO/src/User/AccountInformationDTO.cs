/*
 * Reports an account's email address and whether that email address and the password may be
 * changed.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using CustomerApi.Shared.DTO;
using CustomerApi.Shared.Enums;
using NodaTime;

namespace BraraRen.DTO.User;

public record AccountInformationDTO
{
    public string EmailAddress { get; set; }
    public bool CanChangeEmailAddress { get; set; }
    public bool CanChangePassword { get; set; }
}
