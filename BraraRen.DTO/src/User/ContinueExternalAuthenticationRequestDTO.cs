/*
 * Request body that carries only the calling device's details, which may be null.
 */
using System.Text.Json.Serialization;
using BraraRen.DTO.Device;

namespace BraraRen.DTO.User {
    public class ContinueExternalAuthenticationRequestDTO {

        public DeviceDetailsDTO? DeviceDetails { get; set; }
    }
}
