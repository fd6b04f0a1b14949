/*
 * Describes an activation option that requests scripts from a given store, with a Title naming
 * that store.
 */
using CustomerApi.Shared.DTO;
using BraraRen.Mobile.Core.Extensions;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList;

public record RequestFromStoreOption : AslActivationOption
{
    public override string Title
    {
        get
        {
            // With IsChange true and store name X, Title is "Request from *X* instead".
            if (IsChange)
            {
                return
                    $"Request from *{Store.StoreNameWithoutSELRALIX()}* instead";
            }
            else
            {
                return $"Request from *{Store.StoreNameWithoutSELRALIX()}*";
            }
        }
    }

    public bool IsChange { get; init; }

    public StoreCustomerDTO Store { get; init; }
}
