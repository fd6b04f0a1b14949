/*
 * Empty response type for unregistering a device; it has no fields.
 */
using BraraRen.DTO.Base;

namespace BraraRen.DTO.Device
{
    public class UnregisterDeviceResponseDTO
    {
    }
}
