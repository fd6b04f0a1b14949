/*
 * Result of registering a push token; Success defaults to false until it is set.
 */
using BraraRen.DTO.Base;

namespace BraraRen.DTO.Device
{
    public class RegisterPushTokenResponseDTO
    {
        public bool Success { get; set; } = false;

    }
}
