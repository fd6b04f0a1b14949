/*
 * Debug request naming which kind of test user to generate.
 */
namespace BraraRen.DTO.Debug
{
    public class GenerateTestUserRequestDTO
    {
        public TestUserKind Kind { get; set; }
    }
}
