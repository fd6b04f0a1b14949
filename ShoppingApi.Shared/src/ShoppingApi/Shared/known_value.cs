using System;

namespace ShoppingApi.Shared
{
	/// <summary>
	/// Custom Item extension property keys.
	/// </summary>
	public static class KnownItemExtension
	{
		/// <summary>
		/// Customer code (NDSS Customer Reference).
		/// </summary>
		public const String CustomerNdssNumber = "customer_code";

		/// <summary>
		/// Customer Identity.
		/// </summary>
		public const String CustomerId = "customer_id";

		/// <summary>
		/// These keys are matched as exact text by both client and server. Being const, each value
		/// is copied into calling assemblies at build time, so a renamed key reaches a caller only
		/// after that caller is rebuilt.
		/// </summary>
		public const String CustomerPrescriptionGroupId = "prescription_group_id";

		public const String CustomerPrescriptionSource = "prescription_source";

		/// <summary>
		/// NDSS Catalog Code.
		/// </summary>
		public const String NdssProductCode = "ndss_product_code";

		/// <summary>
		/// Associated Product Data.
		/// </summary>
		public const String ProductData = "product";

		public const String ItemAvailability = "ecom_item_availability";

		public const String SponsorAdId = "sponsor_ad_id";

		public const String SponsorPageLocation = "sponsor_page_location";

		public const String SponsorPageViewId = "sponsor_page_view_id";
	}

	public static class KnownLoyaltyCardNumber
	{
		/// <summary>
		/// A word rather than a number, so a card number field holding it fails numeric parsing and
		/// must be checked before use.
		/// </summary>
		public const String Unknown = "unknown";
	}

	/// <summary>
	/// Well known Order Action values.
	/// </summary>
	public static class KnownOrderAction
	{
		/// <summary>
		/// Get Order.
		/// </summary>
		public const String GetOrder = "get_order";

		/// <summary>
		/// Allow shopper to set the consignment.
		/// </summary>
		public const String SetOrderConsignment = "set_order_consignment";

		/// <summary>
		/// Allow shopper to set customer information.
		/// </summary>
		public const String SetOrderCustomer = "set_order_customer";

		/// <summary>
		/// Allow shopper to set delivery provider.
		/// </summary>
		public const String SetDeliveryProvider = "set_order_delivery_provider";

		/// <summary>
		/// Allow shopper to set quantities on items
		/// within the order.
		/// </summary>
		public const String SetOrderItemQuantities = "set_order_item_quantities";

		/// <summary>
		/// Allow shopper to set payment provider.
		/// </summary>
		public const String SetOrderPaymentMethod = "set_order_payment_method";

		/// <summary>
		/// Submit order for fulfilment.
		/// </summary>
		public const String SubmitOrder = "submit_order";

		public const String SetOrderItemPrices = "set_order_item_prices";
	}

	/// <summary>
	/// Text forms of the OrderConsignmentKind members. Unset has no text here, so an unset kind
	/// cannot be sent as a consignment kind.
	/// </summary>
	public static class KnownOrderConsignmentKind
	{
		public const String BillTo = "bill_to";

		public const String ShipTo = "ship_to";
	}

	public static class KnownOrderDeliveryProvider
	{
		public const String Default = "default";

		public const String None = "none";
	}

	/// <summary>
	/// These texts do not match the OrderItemKind member names. PaperScript is written paper_script
	/// here, and no member is named TokenScript, so parsing that enum by name rejects these values.
	/// </summary>
	public static class KnownOrderItemSource
	{
		public const String Ecommerce = "ecommerce";

		public const String PaperScript = "paper_script";

		public const String TokenScript = "token_script";

		public const String PhotoScript = "photo_script";

		public const String Ndss = "ndss";
	}

	public static class KnownOrderPaymentMethod
	{
		public const String Offline = "offline";

		public const String CreditCard = "credit_card";
	}

	/// <summary>
	/// Tells the client what to do with a product. Unavailable has the same text as
	/// KnownProductAvailability.Unavailable, so a bare value does not show which of the two sets it
	/// came from.
	/// </summary>
	public static class KnownProductAction
	{
		/// <summary>
		/// Add the product to the current Shopping Basket.
		/// </summary>
		public const String AddToOrder = "add_to_order";

		/// <summary>
		/// Show pre-order information.
		/// </summary>
		public const String ShowPreorderInformation = "show_preorder_information";

		/// <summary>
		/// Show product detail (go to product path).
		/// </summary>
		public const String ShowProductDetails = "show_product_details";

		/// <summary>
		/// Show "choose store" dialog.
		/// </summary>
		public const String ShowStoreSelector = "show_store_selector";

		/// <summary>
		/// Unavailable.
		/// </summary>
		public const String Unavailable = "unavailable";
	}

	public static class KnownProductAvailability
	{
		/// <summary>
		/// Product Available.
		/// </summary>
		public const String Available = "available";

		/// <summary>
		/// Product Available (Limited Stock).
		/// </summary>
		public const String Limited = "limited";

		/// <summary>
		/// Product Available (Pre-order).
		/// </summary>
		public const String Preorder = "preorder";

		/// <summary>
		/// Product Unavailable.
		/// </summary>
		public const String Unavailable = "unavailable";
	}

	/// <summary>
	/// Only the short forms asc and desc are agreed; full words are not among these values.
	/// </summary>
	public static class KnownProductSortDirection
	{
		public const String Ascending = "asc";

		public const String Descending = "desc";
	}

	public static class KnownProductSortProperty
	{
		public const String Name = "name";

		public const String Price = "price";
	}

	public static class KnownProductSuggestionKind
	{
		/// <summary>
		/// Will be displayed on checkout.
		/// </summary>
		public const String Checkout = "checkout";

		/// <summary>
		/// Will be displayed on the dashboard.
		/// </summary>
		public const String Dashboard = "dashboard";
	}

	public static class KnownProductSuggestionPreferredProductStyle
	{
		public const String Horizontal = "horizontal";

		public const String Vertical = "vertical";
	}

	public static class KnownProductSuggestionPreferredResultsStyle
	{
		/// <summary>
		/// These products are in a horizontal carousel.
		/// </summary>
		public const String Carousel = "carousel";

		/// <summary>
		/// These products are in a grid (reccomend three columns).
		/// </summary>
		public const String Grid = "grid";
	}

	public static class KnownStoreIdSource
	{
		/// <summary>
		/// Cross-shared storeId.  This
		/// means that the numbering for
		/// a specific store differs between
		/// the Ecommerce and CROSS stock 
		/// systems.
		/// </summary>
		public const String Cross = "cross";

		/// <summary>
		/// Shared StoreId within Ecommerce
		/// and CROSS.  The numbering for a 
		/// given store is identical in both
		/// systems.
		/// </summary>
		public const String Shared = "shared";
	}
}
