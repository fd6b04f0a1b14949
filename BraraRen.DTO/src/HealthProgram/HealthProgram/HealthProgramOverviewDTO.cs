/*
 * Plain data records for a health program summary: call-to-action and headline items with optional
 * styling, a progress summary, and program content extended with a customer's status and
 * completion time.
 */
using System;
using NodaTime;

namespace BraraRen.DTO.HealthProgram.HealthProgram
{
    public record HealthProgramSummaryItemCTA
    {
        public string? Title { get; set; }
        public string? ActionKind { get; set; }
        public Styling? Styling { get; set; }
    }

    public record HealthProgramSummaryItemHeadline
    {
        public string? Title { get; set; }
        public Styling? Styling { get; set; }
    }

    public record Styling
    {
        public string? StyleIdentifier { get; set; }
        public string? ForegroundColor { get; set; }
        public string? BackgroundColor { get; set; }
    }

    public record HealthProgramProgressSummary
    {
        public double Progress { get; set; } = default;
        public string? ProgressText { get; set; } = default;
        /// <summary>
        /// Each new progress summary starts with the style identifier "positive" unless a value is
        /// assigned, and assigning null clears it.
        /// </summary>
        public Styling? ProgressStyling { get; set; } = new Styling() { StyleIdentifier = "positive" };
    }

    public record ProgramContentWithCustomerStatus : ProgramContent
    {
        public ProgramContentWithCustomerStatus() { }
        /// <summary>
        /// Passes the existing content to the base constructor that takes a ProgramContent, then
        /// adds the customer's status and the completion time, which may be null.
        /// </summary>
        public ProgramContentWithCustomerStatus(ProgramContent other, string status, DateTimeOffset? completedAt)
            : base(other)
        {
            Status = status;
            CompletedAt = completedAt;
        }

        public string? Status { get; set; }
        public DateTimeOffset? CompletedAt { get; set; }
    }
}
