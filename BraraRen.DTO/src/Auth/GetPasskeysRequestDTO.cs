/*
 * Declares a record with no properties, so System.Text.Json writes each instance as an empty
 * object.
 */
using System.Text.Json.Serialization;

namespace BraraRen.DTO.Auth;

public record GetPasskeysRequestDTO;
