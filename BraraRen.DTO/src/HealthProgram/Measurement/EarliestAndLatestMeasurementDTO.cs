/*
 * Holds two measurements, earliest and latest, for one measurement kind given as a string.
 */
namespace BraraRen.DTO.HealthProgram.Measurement;

public class EarliestAndLatestMeasurementDTO
{
    public string         MeasurementKind { get; set; }
    public MeasurementDTO Earliest        { get; set; }
    public MeasurementDTO Latest          { get; set; }
}
