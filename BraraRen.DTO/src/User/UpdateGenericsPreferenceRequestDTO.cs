/*
 * Request carrying a single generics preference flag, which defaults to false.
 */
namespace BraraRen.DTO.User;

public record UpdateGenericsPreferenceRequestDTO()
{
    public bool Preferred { get; set; }
}
