/*
 * Empty record: this summary request carries no fields of its own.
 */
namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record GetCustomerAslsSummaryRequestDTO;
