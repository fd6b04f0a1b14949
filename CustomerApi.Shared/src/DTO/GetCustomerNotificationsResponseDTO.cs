/*
 * Response that carries the list of notifications returned for a customer.
 */
using System.Collections.Generic;

namespace CustomerApi.Shared.DTO
{
    public record GetCustomerNotificationsResponseDTO
    {
        public List<NotificationDTO> Notifications { get; set; }
    }
}
