/*
 * Bundles three lists into one response: customer stubs, medications and product entries.
 */
using CustomerApi.Shared.DTO;
using System.Collections.Generic;

namespace BraraRen.DTO.Medication
{
    public record GetMedicationListResponseDTO
    {
        public List<CustomerStubDTO> Customers { get; set; }
        public List<MedicationDTO> Medications { get; set; }
        public List<CustomerProductDTO> NdssProducts { get; set; }

        /// <summary>
        /// Each list starts empty rather than null, so callers can add to it straight away.
        /// </summary>
        public GetMedicationListResponseDTO()
        {
            Customers = new List<CustomerStubDTO>();
            Medications = new List<MedicationDTO>();
            NdssProducts = new List<CustomerProductDTO>();
        }
    }
}
