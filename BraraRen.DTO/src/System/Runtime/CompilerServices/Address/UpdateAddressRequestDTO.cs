/*
 * Carries one customer address to update; Address starts unset despite its non-nullable type.
 */
using System.Runtime.CompilerServices;
using BraraRen.DTO.User;

namespace BraraRen.DTO.Address;

public record UpdateAddressRequestDTO
{
    public CustomerAddressDTO Address { get; set; } = null!;
}
