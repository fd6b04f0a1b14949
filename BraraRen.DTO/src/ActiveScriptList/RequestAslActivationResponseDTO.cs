using System.Diagnostics.CodeAnalysis;

using CustomerApi.Shared.DTO.ActiveScriptList;

namespace BraraRen.DTO.ActiveScriptList;

/// <summary>
/// Represents the response to a request to activate a script.
/// </summary>
[SuppressMessage( "Microsoft.Usage", "CA2235:MarkAllNonSerializableFields", Justification = "DTOs must be serializable, but aren't." )]
public record RequestAslActivationResponseDTO : RequestCustomerAslActivationResponseDTO;
