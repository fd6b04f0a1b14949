using System.Diagnostics.CodeAnalysis;

using CustomerApi.Shared.DTO.ActiveScriptList;

namespace BraraRen.DTO.ActiveScriptList;

/// <summary>
/// Represents the information provided following a set Active Script consent status operation.
/// </summary>
[SuppressMessage( "Microsoft.Usage", "CA2235:MarkAllNonSerializableFields", Justification = "DTOs must be serializable, but aren't." )]
public record SetAslConsentStatusResponseDTO : SetCustomerAslConsentStatusResponseDTO;
