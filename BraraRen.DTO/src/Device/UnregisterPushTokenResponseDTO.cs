/*
 * Empty response type for unregistering a push token; it has no fields.
 */
using BraraRen.DTO.Base;

namespace BraraRen.DTO.Device
{
    public class UnregisterPushTokenResponseDTO
    {
    }
}
