/*
 * Activation option whose title names the chosen store, or a default pharmacy name when Store is
 * null.
 */
using CustomerApi.Shared.DTO;
using BraraRen.Mobile.Core.Extensions;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList;

public record CancelRequestOption : AslActivationOption
{
    public override string Title => $"Cancel request at {Store?.StoreNameWithoutTWCM() ?? "Harbour Pharmacy"}";
    public required StoreCustomerDTO? Store { get; init; }
}
