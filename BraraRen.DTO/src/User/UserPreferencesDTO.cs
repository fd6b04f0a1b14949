/*
 * User preferences with defaults set at construction. The medication name kind starts as
 * "tpp_name", the store identifier list starts empty rather than null, and the marketing consent
 * starts false.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.User {
    public class UserPreferencesDTO {

        public Account.GenericMedicationsPreference? GenericMedicationPreference { get; set; }

        public string PreferredMedicationNameKind { get; set; } = "tpp_name";

        public List<string> StoreIdentifiers { get; set; } = new List<string>();

        public bool ConsentsToRewardsPlusMarketing { get; set; }
    }
}
