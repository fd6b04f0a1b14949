/*
 * Pairs a free-form action string with optional feedback, both nullable.
 */
using System;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.User {
    public record SetFeedbackRequestDTO {

        public string? Action { get; set; }

        public FeedbackDTO? Feedback { get; set; }
    }
}
