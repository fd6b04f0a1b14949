namespace CustomerApi.Shared.DTO
{
    /// <summary>
    /// The customer medication a CustomerScriptDTO belongs to.
    /// </summary>
    public class CustomerMedicationDTO
    {
    }
}
