/*
 * Declares the contract for requesting generation of a test user.
 */
namespace BraraRen.Mobile.Core.Services.Debug
{
	public interface IDebugService
	{
		Task<GenerateTestUserResponseDTO> GenerateTestUser(GenerateTestUserRequestDTO request, CancellationToken canceller = default);
	}
}
