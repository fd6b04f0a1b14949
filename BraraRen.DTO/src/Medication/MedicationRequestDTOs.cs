namespace BraraRen.DTO.Medication;

/// <summary>
/// Sets the supply tracking of one customer medication.
/// </summary>
public record SetMedicationSupplyRequestDTO
{
    public string CustomerMedicationId { get; set; }
    public SetMedicationSupplyDTO Supply { get; set; }
}

/// <summary>
/// The medication as the server holds it after the change.
/// </summary>
public record SetMedicationSupplyResponseDTO
{
    public MedicationDTO Medication { get; set; }
}

public record SetMedicationNoteRequestDTO
{
}

/// <summary>
/// The medication as the server holds it after the change.
/// </summary>
public record SetMedicationNoteResponseDTO
{
    public MedicationDTO Medication { get; set; }
}

public record GetMedicationRequestDTO
{
}

public record GetMedicationResponseDTO
{
}

public record RestoreMedicationResponseDTO
{
}
