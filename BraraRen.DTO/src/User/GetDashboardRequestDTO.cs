/*
 * Request for a dashboard carrying the identifier of the current store.
 */
using System.ComponentModel.DataAnnotations;
using NodaTime;

namespace BraraRen.DTO.User;

public record GetDashboardRequestDTO
{
    public string CurrentStoreId { get; set; }
}
