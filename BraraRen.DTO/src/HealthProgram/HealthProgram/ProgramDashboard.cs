/*
 * Bundles a program's metadata, timing, measurement snapshot, optional treatment plan and content
 * summary, flags and feature names into one dashboard record.
 */
using System.Collections.Generic;
using BraraRen.DTO.HealthProgram.Measurement;

namespace BraraRen.DTO.HealthProgram.HealthProgram;

public record ProgramDashboard
{
    public ProgramMetadata ProgramMetadata { get; set; } = null!;
    public ProgramTiming Timing { get; set; } = null!;
    public ProgramDashboardProgressSnapshot MeasurementsSnapshot { get; set; } = new();
    public ProgramTreatment? TreatmentPlanSummary { get; set; }
    public ProgramDashboardCurrentContentSummary? CurrentContentSummary { get; set; }
    public List<HealthProgramFlag> Flags { get; set; } = new();
    /// <summary>
    /// Being a set, repeated feature names collapse into one entry.
    /// </summary>
    public HashSet<string> Features { get; set; } = new();
}
