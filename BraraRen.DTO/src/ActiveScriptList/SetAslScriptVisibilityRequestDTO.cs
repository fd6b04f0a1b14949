using System.Diagnostics.CodeAnalysis;

using CustomerApi.Shared.DTO.ActiveScriptList;

namespace BraraRen.DTO.ActiveScriptList;

/// <summary>
/// Represents the information necessary to change an Active Script's visibility.
/// </summary>
[SuppressMessage( "Microsoft.Usage", "CA2235:MarkAllNonSerializableFields", Justification = "DTOs must be serializable, but aren't." )]
public record SetAslScriptVisibilityRequestDTO : SetCustomerAslScriptVisibilityRequestDTO;
