/*
 * Plain data records describing a health program: display text, image and survey links, the
 * treatment's drug details, and the measurements to take with requested and allowed frequencies.
 * They carry no logic. Measurements nest one level, as a list wrapper holding per-kind entries.
 */
using System.Collections.Generic;

namespace BraraRen.DTO.HealthProgram.HealthProgram;

public record ProgramMetadata
{
    public string? Title { get; set; }
    public string? ShortTitle { get; set; }
    public string? Subtitle { get; set; }
    public string? ThumbnailUri { get; set; }
    public string? HeroUri { get; set; }
    public string? FaqsUri { get; set; }
    public string? Duration { get; set; }
    /// <summary>
    /// Numeric length kept beside the free-text Duration; nothing here keeps the two in agreement.
    /// </summary>
    public int DurationInDays { get; set; }
    public string? OnAbandonSurveyUrl { get; set; }
    public string? OnDeclineSurveyUrl { get; set; }
}

public record ProgramTreatment
{
    public string? Kind { get; set; }
    public string? DrugName { get; set; }
    public string? DrugCmiUri { get; set; }
}

public record ProgramMeasurementsDefinition
{
    public List<ProgramMeasurementDefinition> Measurements { get; set; } = new();
}

public record ProgramMeasurementDefinition
{
    public string? MeasurementKind { get; set; }
    public Frequency? RequestedFrequency { get; set; }
    public Frequency? AllowedFrequency { get; set; }
}
