/*
 * Request for customer prescriptions, carrying a list of prescription sources.
 */
using System.Collections.Generic;

namespace BraraRen.DTO.Prescription;

public record GetCustomerPrescriptionsRequestDTO
{
    public List<string> PrescriptionSources { get; set; }
}
