/*
 * Fills an order from saved preferences and the cached user profile, and writes the order's
 * choices back as preferences for the next order. ApplyPreferencesToOrder and
 * SavePreferencesFromOrder share one cache entry; when nothing is cached, both start from an empty
 * SavedOrderPreferences. Apply mostly fills only fields the order leaves unset, but it always
 * overwrites the delivery-is-billing flag, the rewards number and the pharmacist agreement. A
 * store without delivery forces collection at the end. GetDefaultContactDetails returns just the
 * name, email and phone from the profile.
 */
using CommunityToolkit.Mvvm.Input;
using BraraRen.DTO.Account;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens;
using BraraRen.Mobile.Core.Screens.Order;
using BraraRen.Mobile.Core.Screens.Order.Models;
using BraraRen.Mobile.Core.Services.Core.Cache;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.ScriptGroups;
using BraraRen.Mobile.Core.Services.User;
using Serilog;
using ShoppingApi.Shared.DTO.Order;
using ShoppingApi.Shared.DTO.Store;
using ShoppingApi.Shared.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BraraRen.Mobile.Core.Services.Order
{
    public class OrderPreferencesService : ServiceBase<OrderPreferencesService>, IOrderPreferencesService
    {
        public static class CacheKey
        {
            /// <summary>
            /// Both Apply and Save use this one key, so each save replaces the whole set of saved
            /// preferences.
            /// </summary>
            public const string ForSavedOrderPreferences = "order.preferences.saved";
        }

        /// <summary>
        /// Dependencies are resolved lazily, on first use through the properties below.
        /// </summary>
        private readonly Lazy<ICache> _cache;
        private readonly Lazy<IUserService> _userService;
        private readonly Lazy<ScriptListService> _scriptListService;

        public ICache Cache => _cache.Value;
        public IUserService UserService => _userService.Value;
        public ScriptListService MedicationService => _scriptListService.Value;

        public OrderPreferencesService(
            Lazy<ILogger> loggerFactory,
            Lazy<ICache> cache,
            Lazy<IUserService> userService,
            Lazy<ScriptListService> scriptListService) : base(loggerFactory)
        {
            _cache = cache;
            _userService = userService;
            _scriptListService = scriptListService;
        }

        public async Task ApplyPreferencesToOrder(MobileOrder order, CancellationToken canceller)
        {
            var cachedPreferences = await Cache.GetOrDefault<SavedOrderPreferences?>(CacheKey.ForSavedOrderPreferences, null);
            var preferences = cachedPreferences ?? new SavedOrderPreferences();
            var userProfile = await UserService.GetCachedUserProfile();
            var paymentMethods = await UserService.GetCachedPaymentMethods(); 

            // default an unset collection method to collection
            if (order.CollectionMethod == OrderConsignmentKind.Unset)
                order.CollectionMethod = OrderConsignmentKind.Collection;

            // Bill-to is chosen in this order: the saved preference, then the profile's primary
            // address, then, for collection orders only, a contact-only consignment with no
            // address. A delivery order whose profile has no addresses keeps a null BillTo.
            if (order.BillTo is null && preferences.BillTo is { } billToPreference)
            {
                order.BillTo = billToPreference;
            }
            else if (order.BillTo is null && userProfile.Addresses.Any())
            {
                // Sorting on Primary descending puts primary addresses first. The sort is stable,
                // so with no primary address the first address in the list is taken.
                var primary = userProfile.Addresses.OrderByDescending(x => x.Primary).First();
                order.BillTo = CreateOrderConsignmentFromUserProfile(
                    bestAddress: primary,
                    kind: OrderConsignmentKind.Collection,
                    userProfile: userProfile);
            }
            else if (order.BillTo is null && order.CollectionMethod == OrderConsignmentKind.Collection)
            {
                order.BillTo = CreateOrderConsignmentFromUserProfile(
                    bestAddress: null,
                    kind: OrderConsignmentKind.Collection,
                    userProfile: userProfile);

            }

            // Ship-to has no contact-only fallback, so it stays null when there is neither a
            // preference nor an address.
            if (order.ShipTo is null && preferences.ShipTo is { } shipToPreference)
            {
                order.ShipTo = shipToPreference;
            }
            else if (order.ShipTo is null && userProfile.Addresses.Any())
            {
                var primary = userProfile.Addresses.OrderByDescending(x => x.Primary).First();
                order.ShipTo = CreateOrderConsignmentFromUserProfile(
                    bestAddress: primary,
                    kind: OrderConsignmentKind.Delivery,
                    userProfile: userProfile);
            }

            // This is overwritten on every call and defaults to true when no preference was ever
            // saved.
            order.MyDeliveryAddressIsAlsoMyBillingAddress = preferences.ShipToIsSameAsBillTo ?? true;

            if (order.PaymentMethod is null)
            {
                // Example: a collection order with no saved method gets "offline", and a delivery
                // order always gets "credit_card" whatever was saved. Any other method throws with
                // both values attached.
                order.PaymentMethod = order.CollectionMethod switch
                {
                    OrderConsignmentKind.Collection => preferences.PaymentMethod ?? "offline",
                    OrderConsignmentKind.Delivery => "credit_card",
                    _ => throw new SwitchExpressionException((order.CollectionMethod, preferences.PaymentMethod))
                };
            }

            if (order.PaymentMethod == "credit_card")
            {
                var cardPreferences = paymentMethods?.PaymentMethods ?? new List<BraraRen.DTO.Payment.CustomerPaymentMethodDTO>();
                // Only saved cards for this order's store are considered, primary first. With no
                // match, PaymentDetails is left as it was.
                var card = cardPreferences.Where(x => x.Data?.StoreId == order.StoreId)
                    .OrderByDescending(x => x.Primary)
                    .FirstOrDefault();
                if (card is not null)
                {
                    order.PaymentDetails = new CreateOrderPaymentDTO
                    {
                        Persistent = true,
                        Token = card.PaymentGatewayIdentifier,
                        NameOnCard = card.Data.CardHolder,
                        CardExpiry = card.Data.CardExpiry,
                        CardNumber = card.Data.CardNumber,
                        Cvv = "XXX"
                    };
                }
            }

            // A saved generic preference is used only when the order has medications without the
            // generic flag set. Otherwise a profile preference of Generic sets true, and failing
            // both the order's value is left unchanged.
            if (await order.ContainsMedicationsWithoutGenericFlagSet(MedicationService, UserService)
                && preferences.GenericMedicationsPreferred is { } gp)
            {
                order.GenericBrandPreferred = gp;
            }
            else if (userProfile.Preferences.GenericMedicationPreference is { } gmp && gmp == GenericMedicationsPreference.Generic)
            {
                order.GenericBrandPreferred = true;
            }

            // The profile's membership number takes priority over the saved one.
            order.RewardsNumber = userProfile.RewardsSummary.MembershipNumber ?? preferences.RewardsNumber;

            // This is always reset, so the agreement is never carried over from an earlier order.
            order.AgreeToPharmacistOnlyMedicinesRequirement = false;

            // This runs last, so it overrides any ship-to or delivery choice made above.
            if (order.Store.DeliveryUnavailable)
            {
                order.ShipTo = null;
                order.CollectionMethod = OrderConsignmentKind.Collection;
            }
        }

        /// <summary>
        /// The contact fields always come from the profile. The address fields come from
        /// bestAddress, and all of them are null when it is null. Kind is stored as the enum
        /// member's name.
        /// </summary>
        internal static OrderConsignment CreateOrderConsignmentFromUserProfile(CustomerAddressDTO?bestAddress, OrderConsignmentKind kind, UserProfileDTO userProfile)
        {
            return new OrderConsignment
            {
                GivenName = userProfile.Metadata.GivenName,
                FamilyName = userProfile.Metadata.Surname,
                Email = userProfile.Metadata.ContactEmail,
                Phone = userProfile.Metadata.MobileNumber,
                Kind = kind.ToString(),
                Country = bestAddress?.Country,
                Line1 = bestAddress?.Line1,
                Line2 = bestAddress?.Line2,
                Line3 = bestAddress?.Line3,
                Postcode = bestAddress?.Postcode,
                Region = bestAddress?.StateOrProvince,
                Locality = bestAddress?.Suburb,
                Lat = bestAddress?.Lat,
                Lng = bestAddress?.Lng,
                Label = bestAddress?.Label
            };
        }

        public async Task SavePreferencesFromOrder(MobileOrder order, CancellationToken canceller)
        {
            // Saved fields are replaced only when the order has a value, so earlier preferences
            // persist through orders that leave them unset.
            var cachedPreferences = await Cache.GetOrDefault<SavedOrderPreferences?>(CacheKey.ForSavedOrderPreferences, null);
            var preferences = cachedPreferences ?? new SavedOrderPreferences();

            if (order.BillTo is { } newBillTo)
            {
                preferences.BillTo = newBillTo;
            }

            if (order.ShipTo is { } newShipTo)
            {
                preferences.ShipTo = newShipTo;
            }

            if (order.PaymentMethod is { } newPayMethod)
            {
                preferences.PaymentMethod = newPayMethod;
            }

            // This data is NOT to be saved.
            preferences.Payment = null;
            
            // This is always written, even when the order's method is Unset.
            preferences.CollectionMethod = order.CollectionMethod;

            // This uses the same condition as ApplyPreferencesToOrder, so the preference is saved
            // only when it would later be applied.
            if (await order.ContainsMedicationsWithoutGenericFlagSet(MedicationService, UserService))
            {
                preferences.GenericMedicationsPreferred = order.GenericBrandPreferred;
            }

            // This only ever sets true. An order with the flag off leaves any earlier true in
            // place.
            if (order.CollectionMethod == OrderConsignmentKind.Delivery && order.MyDeliveryAddressIsAlsoMyBillingAddress)
            {
                preferences.ShipToIsSameAsBillTo = true;
            }

            if (order.RewardsNumber is { } rewardsNumber)
            {
                preferences.RewardsNumber = rewardsNumber;
            }

            // Writes the merged preferences back under the shared key, replacing the previous
            // entry.
            await Cache.Insert(CacheKey.ForSavedOrderPreferences, preferences);
        }

        /// <summary>
        /// Builds contact details from the cached profile metadata only, with no address.
        /// </summary>
        public async Task<ContactDetailsOnly> GetDefaultContactDetails()
        {
            var userProfile = await UserService.GetCachedUserProfile();
            var contact = new ContactDetailsOnly
            {
                GivenName = userProfile.Metadata.GivenName,
                FamilyName = userProfile.Metadata.Surname,
                Email = userProfile.Metadata.ContactEmail,
                Phone = userProfile.Metadata.MobileNumber
            };
            return contact;
        }
    }
}
