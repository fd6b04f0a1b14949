/*
 * Request naming a dependant to remove by id, plus field-less response records for removal and
 * update.
 */
using System.ComponentModel.DataAnnotations;
using CustomerApi.Shared.DTO;
using CustomerApi.Shared.Enums;
using NodaTime;

namespace BraraRen.DTO.User;

public record RemoveDependantRequestDTO
{
    public string DependantId { get; set; }
}

public record RemoveDependantResponseDTO
{
}

public record UpdateDependantResponseDTO()
{
}
