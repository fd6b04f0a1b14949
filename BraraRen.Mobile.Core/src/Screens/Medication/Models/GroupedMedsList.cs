/*
 * Holds one customer's medication view models in a list, with that customer attached.
 */
using System.Collections.Generic;
using BraraRen.DTO.Medication;

namespace BraraRen.Mobile.Core.Screens.Medication.Models
{
    public class GroupedMedsList : List<MedicationViewModel>
    {
        public CustomerStubDTO Customer { get; set; }
    }
}
