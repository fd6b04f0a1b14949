/*
 * Refit client with one POST to the debug route that generates a test user; the caller must supply
 * a CancellationToken.
 */
using BraraRen.DTO.Debug;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    public interface IDebugApi
    {
        [Post("/debug/generate-test-user")]
        Task<GenerateTestUserResponseDTO> GenerateTestUser(GenerateTestUserRequestDTO request, CancellationToken canceller);
    }
}
