/*
 * One notification entry. ExtraData starts as an empty dictionary, so callers can add to it
 * without a null check, and SubmittedAt may be null.
 */
using System;
using System.Collections.Generic;

namespace CustomerApi.Shared.DTO
{
    public record NotificationDTO
    {
        public string NotificationId { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Body { get; set; }
        public Dictionary<string, object> ExtraData { get; set; } = new Dictionary<string, object>();
        public DateTimeOffset? SubmittedAt { get; set; }
    }
}
