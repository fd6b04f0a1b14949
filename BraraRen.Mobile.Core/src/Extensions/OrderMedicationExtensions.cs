/*
 * Extension checks on a MobileOrder's items. One check combines the cached user profile with the
 * cached prescription list. It reports true when the user's preference is not Generic and the
 * order has a photo script, or when any item matches a prescription that cannot be substituted.
 * The other check looks for an item that is both a paper script and flagged by IsAsl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BraraRen.DTO.Account;
using BraraRen.DTO.Prescription;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.ScriptGroups;
using BraraRen.Mobile.Core.Services.User;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using ShoppingApi.Shared.DTO.Order;

namespace BraraRen.Mobile.Core.Extensions
{
    public static class OrderMedicationExtensions
    {
        public static async Task<bool> ContainsMedicationsWithoutGenericFlagSet(this MobileOrder order, IScriptListService scriptListService, IUserService userService)
        {
            var userProfile  = await userService.GetCachedUserProfile();
            var hasGenericFlag = userProfile.Preferences.GenericMedicationPreference == GenericMedicationsPreference.Generic;
            var ptScriptList = await scriptListService.GetCachedCustomerPrescriptions();
            // A null prescription list becomes an empty list, so no identifiers are collected and
            // only the photo-script rule can return true.
            var ptScriptsIds =
                ptScriptList?.Patients.SelectMany(x => x.Prescriptions).ToList()
                ?? new List<AppPrescriptionGroupDTO>();
            // Only prescriptions with CanSubstitute false contribute here; their procurable
            // identifiers are flattened into one set so each order item needs a single lookup.
            var ptScriptIdentifiers = ptScriptsIds.Where(x => !x.CanSubstitute)
                .Select(x => x.GetAllProcurableIdentifiers()).SelectMany(x => x.Select(y => y.QualifiedIdentifier)).ToHashSet();
            
            var orderIds = (order.OrderItems ?? new HashSet<OrderItem>()).Select(x => x.GetQualifiedIdentifier());

            // This check runs first: without the Generic preference, any photo script returns true
            // whether or not it matches a prescription.
            if (!hasGenericFlag && (order.OrderItems ?? new HashSet<OrderItem>()).Any(x => x.IsPhotoScript()))
            {
                return true;
            }

            // True when any item's qualified identifier is in the non-substitutable set; an order
            // with null or empty items gives false.
            return orderIds.Any(ptScriptIdentifiers.Contains);
        }

        public static bool HasPaperScriptFromMySL(this MobileOrder order)
        {
            if (order.OrderItems == null)
            {
                return false;
            }
            
            // A single item must satisfy both conditions; a paper script on one item and IsAsl on
            // another does not count.
            return order.OrderItems.Any(i => i.IsPaperScript() && i.IsAsl());
        }
    }
}
