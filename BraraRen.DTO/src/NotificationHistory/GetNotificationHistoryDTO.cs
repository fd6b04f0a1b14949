using System.Collections.Generic;
using CustomerApi.Shared.DTO;

namespace BraraRen.DTO.NotificationHistory
{
    /// <remarks>
    /// NOTE!  DTOs within this project are shared with Salesforce and therefore changes are discouraged.  If changed, 
    /// breaking changes will need to be coordinated efforts between CXD, PC, and SFDC teams.
    /// </remarks>
    public record GetNotificationHistoryRequestDTO
    {
    }
    
    /// <remarks>
    /// NOTE!  DTOs within this project are shared with Salesforce and therefore changes are discouraged.  If changed, 
    /// breaking changes will need to be coordinated efforts between CXD, PC, and SFDC teams.
    /// </remarks>
    public record GetNotificationHistoryResponseDTO
    {
        /// <summary>
        /// Unlike Offers, this list has no initialiser. It is null until assigned, so consumers
        /// must handle a null list.
        /// </summary>
        public List<NotificationDTO> Notifications { get; set; }
    }
}
