/*
 * Wraps a long identifier, and the attribute makes IdJsonConverter handle its JSON form.
 */
using System.Text.Json.Serialization;
using BraraRen.DTO.HealthProgram.Converters;

namespace BraraRen.DTO.HealthProgram;

[JsonConverter(typeof(IdJsonConverter))]
public readonly record struct Id (long Value);
