/*
 * Empty response type for updating device details; it has no fields.
 */
using BraraRen.DTO.Base;

namespace BraraRen.DTO.Device
{
    public class UpdateDeviceDetailsResponseDTO
    {
    }
}
