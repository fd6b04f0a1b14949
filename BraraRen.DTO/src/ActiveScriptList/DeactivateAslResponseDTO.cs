using System.Diagnostics.CodeAnalysis;

using CustomerApi.Shared.DTO.ActiveScriptList;

namespace BraraRen.DTO.ActiveScriptList;

/// <summary>
/// Represents the information provided following a request to deactivate an Active Script
/// </summary>
[SuppressMessage( "Microsoft.Usage", "CA2235:MarkAllNonSerializableFields", Justification = "DTOs must be serializable, but aren't." )]
public record DeactivateAslResponseDTO : DeactivateCustomerAslResponseDTO;
