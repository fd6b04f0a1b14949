/*
 * Holds the earliest and latest readings of measurements alongside an optional measurements
 * definition; the list starts empty rather than null.
 */
using System.Collections.Generic;
using BraraRen.DTO.HealthProgram.Measurement;

namespace BraraRen.DTO.HealthProgram.HealthProgram;

public record ProgramDashboardProgressSnapshot
{
    public List<EarliestAndLatestMeasurementDTO> LatestMeasurements { get; set; } = new();
    public ProgramMeasurementsDefinition? MeasurementsDefinition { get; set; }
}
