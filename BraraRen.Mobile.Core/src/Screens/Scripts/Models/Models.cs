namespace BraraRen.Mobile.Core.Screens.Scripts.Models;

using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using FFImageLoading.Work;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;
using BraraRen.DTO.Prescription;
using Nito.Disposables;
using Xamarin.Forms;

/// <summary>
/// Some items which are implemented per-script,
/// </summary>
public interface IProvideScriptGroupSupplyTrackingEditor
{
    /// <summary>
    /// Applies the user's supply tracking changes for the script group; the token lets the caller
    /// abandon the update.
    /// </summary>
    Task DoSupplyTrackingUpdate(CancellationToken canceller);
}

/// <summary>
/// Describes the indicator details shown for a script.
/// </summary>
public interface IScriptIndicatorDetails
{
    string ScriptKind { get; }

    string ScriptKindIcon { get; }

    bool IsArchiveGroup { get; }

    bool IsChartBased { get; }

    bool IsAsl { get; }

    bool IsAslHidden { get; }

    bool HasAnyActiveReminders { get; }

    /// <summary>
    /// Gates QRCode; callers should read QRCode only when this is true.
    /// </summary>
    bool CanShowQRCode { get; }

    string QRCode { get; }
}

/// <summary>
/// Describes script badge styles.
/// </summary>
public enum ScriptBadgeStyle
{
    /// <summary>
    /// Visual style of a script badge; Positive is the default value.
    /// </summary>
    Positive,
    Warning,
    Negative,
    Information,
    Disabled,
}

/// <summary>
/// A "user" facing expression of the scriptgroup preference type.
/// </summary>
public enum ScriptGroupReminderPreferenceKind
{
    /// <summary>
    /// Which low-supply condition a reminder preference tracks: supplies, quantity or validity.
    /// </summary>
    ForLowSupplies,
    ForLowQuantity,
    ForLowValidity,
}

/// <summary>
/// In Order state for a particular script group.
/// </summary>
public enum ScriptInOrderState
{
    /// <summary>
    /// This script group is ineligible to be ordered on a general cart.
    /// </summary>
    NotOrderable,

    /// <summary>
    /// This shopper has this script group in order at the moment.
    /// </summary>
    InOrder,

    /// <summary>
    /// This shopper does not have this in order at the moment.
    /// </summary>
    NotInOrder,

    /// <summary>
    /// An order request for this product is pending.
    /// </summary>
    OrderPending,

    /// <summary>
    /// This product is already packed and ready or will be distributed to DAA.
    /// </summary>
    ScriptIsPackedForDaa,
}

/// <summary>
/// Selects which prescriptions the script list shows; Active is the default value.
/// </summary>
public enum ScriptListMode
{
    /// <summary>
    /// All active prescriptions.
    /// </summary>
    Active,

    /// <summary>
    /// All NDSS prescriptions.
    /// </summary>
    Ndss,

    /// <summary>
    /// All prescriptions that have been archived.
    /// </summary>
    Archived,
}

/// <summary>
/// This is a POC implementation of an ASL.
/// </summary>
public static class KnownPrescriptionExtension
{
    /// <summary>
    /// Extension keys read from a prescription; the values are the key text they match.
    /// </summary>
    public const string IsAslHidden = "is_hidden";
    public const string IsChartBased = "is_chart_based";
}

/// <summary>
/// Describes the user's updates to the reminders for a script group.
/// </summary>
public enum SupplyTrackingUpdateKind
{
    /// <summary>
    /// Outcome of the supply tracking editor: Cancel leaves reminders unchanged, StopTracking ends
    /// them, and UpdateSupply saves the new supply.
    /// </summary>
    Cancel,
    StopTracking,
    UpdateSupply,
}
