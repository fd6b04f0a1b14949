/*
 * Extension methods that turn a Prescription's Kind, Source, State, validity and string extensions
 * into display text, icon names and flags. The same literal kind values ("electronic", "paper")
 * drive most of the branches. It also maps prescription groups into an options request DTO and
 * into procurable stubs used by order code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomerApi.Shared.DTO.Prescriptions;
using BraraRen.DTO.Markers;
using BraraRen.DTO.Prescription;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Order;
using NodaTime;
using NodaTime.Extensions;
using ShoppingApi.Shared.Enum;

namespace BraraRen.Mobile.Core.Screens.Scripts.Models;

#nullable enable

public static class PrescriptionExtensions
{
    public static string GetScriptTypeDisplay(this Prescription p)
    {
        // For ASL-sourced prescriptions the chart-based arm is checked first, so a true
        // "is_chart_based" extension wins over any Kind.
        if (p.Source is AslPrescriptionSource)
        {
            return p.Kind switch
            {
                _ when p.GetBoolExtension("is_chart_based") => "Medication-chart based script on your My Script List (MySL).",
                "electronic" => "eScript on your My Script List (MySL)",
                "paper" => "Paper script on your My Script List (MySL)",
                _ => p.Kind.ToHumanString()
            };
        }
        else
        {
            return p.Kind switch
            {
                "electronic" => "eScript",
                "paper" => "Paper script",
                _ => p.Kind.ToHumanString()
            };
        }
    }

    public static string? GetExpiringSoonDisplay(this Prescription p)
    {
        // Returns null unless ValidUntil is set and Availability is "available".
        if (p.ValidUntil is not { } validUntilDate) return null;
        if (p.Availability != "available") return null;

        var today = LocalDate.FromDateTime(DateTime.Today);
        // Counts whole days from today. For example, today the 10th and valid until the 20th gives
        // 10, which returns "Expiring in 10 days".
        var daysUntil = Period.Between(today, validUntilDate, PeriodUnits.Days).Days;

        // Only dates from 0 to 31 days ahead, inclusive, reach the messages below.
        if (daysUntil > 31) return null;
        if (daysUntil < 0) return null;

        // This exact one-month match is checked before the day count, so it takes priority when
        // the gap is one calendar month.
        if (validUntilDate.PlusMonths(-1) == today) return "Expiring in 1 month";
        if (daysUntil == 0) return "Expiring today";
        return $"Expiring in {daysUntil} days";
    }

    public static string? GetScriptOrderDisplay(this Prescription p)
    {
        // Chart-based and non-active prescriptions get no ordering hint. Kinds other than paper or
        // electronic fall through to null.
        if (p.GetBoolExtension("is_chart_based")) return null;
        if (p.State != "active") return null;
        if (p.Kind == "paper") return "You'll need to provide the physical script to your pharmacy";
        if (p.Kind == "electronic")
            return "This script can be ordered at a MelveNor Zalretor Pharmacy";

        return null;
    }

    public static bool GetBoolExtension(this Prescription prescription, string key, bool or = false)
    {
        // Returns the fallback `or` when there are no extensions, the key is missing, or the value
        // does not parse with bool.TryParse.
        if (prescription.Extensions == null) return or;
        if (prescription.Extensions.TryGetValue(key, out var value))
        {
            if (bool.TryParse(value, out var isScript)) return isScript;
        }

        return or;
    }

    public static string? GetIdentifier(this Prescription prescription, string kind)
    {
        // Returns the first identifier of the given kind, or null if there is none.
        return prescription.Identifiers.Where(x => x.Kind == kind).Select(x => x.Value).FirstOrDefault();
    }

    public static string IconForKind(this Prescription prescription) => prescription.Kind switch
    {
        "electronic" => "qrcode",
        "paper" => "file-prescription",
        _ => "file-prescription"
    };

    public static string NameForKind(this Prescription prescription) => prescription.Kind switch
    {
        "electronic" => "eScript",
        "paper" => "Paper script",
        _ => "Prescription"
    };

    /// <summary>
    /// Copies the group's fields one to one and flattens the nested Reminder flags into separate
    /// properties.
    /// </summary>
    public static BraraRen.DTO.Prescription.SetCustomerPrescriptionGroupOptionsRequestDTO ToOptionsRequest(this AppPrescriptionGroupDTO g) =>
    new()
    {
        CustomerPrescriptionGroupId = g.PrescriptionGroupId,
        Description = g.Description,
        Note = g.Note,
        CanSubstitute = g.CanSubstitute,
        QuantityRemaining = g.QuantityRemaining,
        MinimumSupplyInterval = g.MinimumSupplyInterval,
        QuantityPerSupply = g.QuantityPerSupply,
        QuantityRemainingOn = g.QuantityRemainingOn,
        ReminderForLowQuantity = g.Reminder.ForLowQuantity,
        ReminderForLowSupplies = g.Reminder.ForLowSupplies,
        ReminderForLowValidity = g.Reminder.ForLowValidity,
        IsPacked = g.IsPacked,
    };

    public static IProcurable ToProcurableStub(this Prescription prescription)
    {
        // Any kind other than "paper" is treated as a token script.
        var procurementType = prescription.Kind == "paper" ? "paper_script" : "token_script";
        var kind = prescription.Kind == "paper" ? OrderItemKind.ScriptPaper : OrderItemKind.ScriptToken;

        var id = prescription.PrescriptionId;

        // A pharmacy source limits the stub to its own customer store. Every other source gets the
        // single entry "*".
        var stores = prescription.Source switch
        {
            PharmacyPrescriptionSource pp => new List<string> { pp.CustomerStoreId },
            AslPrescriptionSource or PdsPrescriptionSource => new List<string> { "*" },
            _ => new List<string> { "*" }
        };


        return new ProcurableScriptStub(kind, prescription.Description, procurementType, id, stores);
    }

    /// <summary>
    /// Converts every prescription in every chain into a stub and collects the stubs into a set.
    /// </summary>
    public static HashSet<IProcurable> GetAllProcurableIdentifiers(this AppPrescriptionGroupDTO scriptGroup) =>
        scriptGroup.Chains.SelectMany(c => c.Prescriptions)
            .Select(p => p.ToProcurableStub())
            .ToHashSet();
}
