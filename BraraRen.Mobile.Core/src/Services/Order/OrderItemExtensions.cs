/*
 * Classifies order items by their Source string and reads flags out of their JSON Data.
 * GetOrderItemKind maps source strings to kinds, and GetCanonicalOrderItemKind folds those kinds
 * into Ecom or Medication. DefaultGroupNameForItemKind turns the folded kind into a display group
 * name. GetQualifiedIdentifier and AsProcurable give any item a procurement identity, whether or
 * not it is a procurable subtype.
 */
using BraraRen.DTO.Markers;
using BraraRen.Mobile.Core.Services.Order;
using ShoppingApi.Shared.DTO.Order;
using ShoppingApi.Shared.Enum;
using System.Collections.Generic;
using System.Text.Json;

namespace BraraRen.Mobile.Core.Services.Order
{
    public static class OrderItemExtensions
    {
        public static string GetQualifiedIdentifier(this OrderItem item)
        {
            // Items that implement IProcurable build their own identifier; NdssOrderItem, for one,
            // adds a customer prefix. Other items get "source.identifier".
            if (item is IProcurable p)
            {
                return p.QualifiedIdentifier;
            }
            return $"{item.Source}.{item.SourceIdentifier}";
        }

        public static OrderItemKind GetOrderItemKind(this OrderItem item)
        {
            // Matching is exact and case-sensitive. Both "token_script" and "eScript" map to
            // ElectronicScript, and an unknown source gives Unset.
            return item.Source switch
            {
                "ecommerce" => OrderItemKind.Ecommerce,
                "ndss" => OrderItemKind.Ndss,
                "paper_script" => OrderItemKind.PaperScript,
                "token_script" or "eScript" => OrderItemKind.ElectronicScript,
                "photo_script" => OrderItemKind.PhotoScript,
                _ => OrderItemKind.Unset
            };
        }

        public static CanonicalOrderItemKind GetCanonicalOrderItemKind(this OrderItem item)
        {
            // Ndss items count as Ecom alongside ecommerce items, and all three script kinds count
            // as Medication.
            return item.GetOrderItemKind() switch
            {
                OrderItemKind.Ecommerce => CanonicalOrderItemKind.Ecom,
                OrderItemKind.PaperScript => CanonicalOrderItemKind.Medication,
                OrderItemKind.ElectronicScript => CanonicalOrderItemKind.Medication,
                OrderItemKind.PhotoScript => CanonicalOrderItemKind.Medication,
                OrderItemKind.Ndss => CanonicalOrderItemKind.Ecom,
                _ => CanonicalOrderItemKind.Unset
            };
        }

        public static IProcurable AsProcurable(this OrderItem item)
        {
            // Items not tied to a customer get a stub without a customer id.
            if (item is not IProcurableForCustomer p)
            {
                return new ProcurableStub(item.GetOrderItemKind(), item.Name, item.Source, item.SourceIdentifier);
            }
            return new ProcurableForCustomerStub(item.GetOrderItemKind(), item.Name, item.Source, item.SourceIdentifier, p.CustomerId);
        }

        public static bool IsPhotoScript(this OrderItem item)
        {
            return item.Source == "photo_script";
        }

        public static bool IsPaperScript(this OrderItem item)
        {
            return item.Source == "paper_script";
        }

        /// <summary>
        /// Is this a medication ordered through the Alternative Supply Line scheme.
        /// </summary>
        public static bool IsAsl(this OrderItem item)
        {
            // Data is read as a flat string-to-string map. Example: {"prescription_source":"asl"}
            // gives true, and missing Data or a missing key gives false.
            var data = item.Data.HasValue ? JsonSerializer.Deserialize<Dictionary<string, string>>(item.Data.Value) : null;

            return data is not null
                && data.TryGetValue("prescription_source", out var source)
                && source == "asl";
        }

        public static bool IsPreorderItem(this OrderItem item)
        {
            // Only ecommerce items, via their own availability, and NDSS items, via their
            // product's availability, can be preorders. A null anywhere along either pattern gives
            // false.
            return item switch
            {
                EcommerceOrderItem { Data: { Availability: "preorder" } } => true,
                NdssOrderItem { Data: { Product: { Availability: "preorder" } } } => true,
                _ => false
            };
        }

        public static string DefaultGroupNameForItemKind(this CanonicalOrderItemKind kind)
        {
            return kind switch
            {
                CanonicalOrderItemKind.Ecom => "My Items",
                CanonicalOrderItemKind.Medication => "My Medications",
                _ => "Other"
            };
        }
    }
}
