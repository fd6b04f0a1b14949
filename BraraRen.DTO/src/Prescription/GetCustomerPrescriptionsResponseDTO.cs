/*
 * Response holding customers, NDSS products and patient scripts as three separate lists.
 */
using System.Collections.Generic;
using CustomerApi.Shared.DTO;
using BraraRen.DTO.Shared;

namespace BraraRen.DTO.Prescription;

public record GetCustomerPrescriptionsResponseDTO
{
    public List<CustomerStubDTO> Customers { get; set; }
    public List<CustomerProductDTO> NdssProducts { get; set; }
    public List<PatientScriptsDTO> Patients { get; set; }

    /// <summary>
    /// The constructor starts all three lists empty, so a new response holds no null list unless
    /// one is reassigned.
    /// </summary>
    public GetCustomerPrescriptionsResponseDTO()
    {
        Customers = new List<CustomerStubDTO>();
        NdssProducts = new List<CustomerProductDTO>();
        Patients = new List<PatientScriptsDTO>();
    }
}
