using CustomerApi.Shared.Enums;

namespace CustomerApi.Shared.DTO;

/// <summary>
/// An action that redeeming a token asks the app to take; Action names which one.
/// </summary>
public interface ITokenAction
{
    TokenActionKind Action { get; }
}
