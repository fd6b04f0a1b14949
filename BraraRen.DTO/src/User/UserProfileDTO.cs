/*
 * Gathers a user's profile: email, metadata, preferences, linked customers, stores, addresses,
 * rewards summary and account information. Preferences and every list start as new instances, so a
 * freshly constructed record has no null collections.
 */
using NodaTime;
using NodaTime.Serialization.SystemTextJson;
using BraraRen.DTO.Account;
using BraraRen.DTO.Rewards;
using BraraRen.DTO.Shared;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.User {
    public record UserProfileDTO {

        public string? Email { get; set; }

        public UserMetadataDTO? Metadata { get; set; }

        /// <summary>
        /// Nullable, yet it starts as a default instance, so its "tpp_name" and empty-list defaults
        /// apply until it is replaced.
        /// </summary>
        public UserPreferencesDTO? Preferences { get; set; } = new UserPreferencesDTO();

        public List<CustomerStubDTO> Customers { get; set; } = new List<CustomerStubDTO>();

        public List<UserStoreDTO> Stores { get; set; } = new List<UserStoreDTO>();

        public CustomerLoyaltyProgramDTO? RewardsSummary { get; set; }

        public List<CustomerAddressDTO> Addresses { get; set; } = new List<CustomerAddressDTO>();

        public string? NdssNumber { get; set; }

        public string? AMR { get; set; }

        public AccountInformationDTO? Account { get; set; }

    }
}
