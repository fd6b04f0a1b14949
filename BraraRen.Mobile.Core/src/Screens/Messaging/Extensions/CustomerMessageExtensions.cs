/*
 * Helpers for message lists: counting unread messages that came from the pharmacy, and giving the
 * customer's own messages a "You: " prefix.
 */
using System.Linq;
using CustomerApi.Shared.DTO.Messaging;

namespace BraraRen.Mobile.Core.Screens.Messaging.Extensions
{
    public static class CustomerMessageExtensions
    {
        public static int UnreadCount(this CustomerMessageListDTO messages)
        {
            // A null list, a null Messages collection or null entries count as zero.
            return messages?.Messages?.Count(m => m != null && m.Origin == "pharmacy" && !m.ViewedAt.HasValue) ?? 0;
        }

        public static string OriginLabel(this CustomerMessageDTO message)
        {
            return message?.Origin == "customer"
                ? "You: "
                : "";
        }
    }
}
