/*
 * Field-less record returned as the response to a generics preference update.
 */
using System.ComponentModel.DataAnnotations;

namespace BraraRen.DTO.User;

public record UpdateGenericsPreferenceResponseDTO;
