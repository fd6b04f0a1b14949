/*
 * A mutable record describing one health program invitation and its instance: string identifiers
 * and statuses, nested headline, call-to-action and progress objects, timestamps, and two string
 * sets.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using NodaTime;
using NodaTime.Serialization.SystemTextJson;

namespace BraraRen.DTO.HealthProgram.HealthProgram;

public record HealthProgramSummaryItem
{
    public string InvitationId { get; set; }
    public string InstanceId { get; set; }
    public string Kind { get; set; }
    public string InvitationStatus { get; set; }
    public string InstanceStatus { get; set; }
    public string ProgramKind { get; set; }
    public string ProgramIdentifier { get; set; }
    public string Title { get; set; }
    public string Subtitle { get; set; }
    public string ImageUri { get; set; }
    public HealthProgramSummaryItemHeadline Headline { get; set; }
    public HealthProgramSummaryItemCTA CTA { get; set; }
    public HealthProgramProgressSummary Progress { get; set; }
    public DateTimeOffset InvitedAt { get; set; }
    /// <summary>
    /// ExpiresAt and AcceptedAt can be null to show absence, while InvitedAt and StateUpdatedAt
    /// cannot and default to DateTimeOffset.MinValue when unset.
    /// </summary>
    public DateTimeOffset? ExpiresAt { get; set; }
    public DateTimeOffset? AcceptedAt { get; set; }
    public DateTimeOffset StateUpdatedAt { get; set; }
    /// <summary>
    /// Both sets start empty rather than null, and HashSet drops duplicate strings.
    /// </summary>
    public HashSet<string> Features { get; set; } = new();
    public HashSet<string> Flags { get; set; } = new();
}
