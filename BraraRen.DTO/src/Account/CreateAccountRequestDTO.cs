/*
 * Bundles registration details, preferences and optional device details into one account-creation
 * request; the first two start null until they are assigned.
 */
using BraraRen.DTO.Device;

namespace BraraRen.DTO.Account
{
    public class CreateAccountRequestDTO
    {
        public CreateAccountRegistrationDetailsDTO RegistrationDetails { get; set; } = null!;

        public CreateAccountPreferencesDTO Preferences { get; set; } = null!;

        public DeviceDetailsDTO? DeviceDetails { get; set; }
    }
}
