/*
 * Two contexts, Login and Launch, for adding or updating a user's device.
 */
namespace BraraRen.DTO.Device {
    public enum AddOrUpdateUserDeviceContext {
        Login,
        Launch
    }
}
