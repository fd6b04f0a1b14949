/*
 * Holds only a patient's given and family name, as a plain class.
 */
namespace CustomerApi.Shared.DTO.ActiveScriptList;

public class PatientStubDTO
{
    public string GivenName { get; set; }

    public string FamilyName { get; set; }
    
}
