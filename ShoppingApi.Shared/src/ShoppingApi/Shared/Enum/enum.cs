using System;

namespace ShoppingApi.Shared.Enum
{
	/// <summary>
	/// Unlike the other enums here, the first member is not Unset, so an unassigned field of this
	/// type reads as D.
	/// </summary>
	public enum DeliveryMethod
	{
		D,

		CC
	}
	public enum OrderConsignmentKind
	{
		Unset,
		BillTo,
		ShipTo,

		// The mobile app (008) uses this kind as an order's collection method too: collecting in
		// store needs only the bill-to details, delivery needs the ship-to address. These are its
		// names for the same three values.
		Choice = Unset,
		Billing = BillTo,
		Click = BillTo,
		ClickAndCollect = BillTo,
		Collect = BillTo,
		Collection = BillTo,
		Pickup = BillTo,
		Address = ShipTo,
		Delivery = ShipTo,
		HomeDelivery = ShipTo,
		Ship = ShipTo
	}

	public enum OrderDeliveryKind
	{
		Unset,
		Collect,
		Deliver
	}

	public enum OrderDeliverySource
	{
		Unset
	}

	public enum OrderDeliveryState
	{
		Unset,

		/// <summary>
		/// Order has been collected by the customer
		/// from either a store or a locker.
		/// </summary>
		Collected,

		/// <summary>
		/// Order has been delivered.
		/// </summary>
		Delivered,

		/// <summary>
		/// Order is on its way to warehouse.
		/// </summary>
		InTransit,

		/// <summary>
		/// Order has arrived at the warehouse and
		/// is available for pick-up (typically by HDS).
		/// </summary>
		ReadyToCollect,

		/// <summary>
		/// Order is waiting to be delivered (i.e. driven
		/// to a customer).
		/// </summary>
		ReadyToDeliver
	}

	/// <summary>
	/// Zone numbers and enum values differ: Zone1 is value 1 because Unset takes 0.
	/// </summary>
	public enum OrderDeliveryZone
	{
		Unset,
		Zone1,
		Zone2,
		Zone3
	}

	public enum OrderItemKind
	{
		Unset,
		Ecom,
		Ndss,
		ElectronicPrescription,
		PaperScript,
		PhotoScript,
		Medication,
		MedicationToken,
		// Names the mobile app (008) gives its order items and procurables.
		Ecommerce,
		ElectronicScript,
		Product,
		Image,
		ScriptPaper,
		ScriptToken,
		TokenScript,
		MedicalProduct,
		Token,
		Script,
		ShoppingBasket,
		ValvibexBasket
	}

	public enum OrderItemSource
	{
		Unset,

		/// <summary>
		/// Order should be sent to BigCommerce.
		/// </summary>
		BigCommerce,

		/// <summary>
		/// Order is supposed to be fulfilled by
		/// us (i.e no payment, etc...)
		/// </summary>
		Self
	}

	public enum OrderSource
	{
		Unset,

		/// <summary>
		/// Order is from Ecommerce and 
		/// should be registered in
		/// BigCommerce.
		/// </summary>
		BigCommerce,

		/// <summary>
		/// CROSS order.
		/// </summary>
		Cross,

		/// <summary>
		/// Order is to be fulfilled by Us. 
		/// </summary>
		Self
	}

	/// <summary>
	/// Unset is value 0, the default for an unassigned field, so an order whose state was never set
	/// reads as Unset. Each number follows member position, so inserting a member changes the
	/// stored number of every later member.
	/// </summary>
	public enum OrderState
	{
		Unset,

		/// <summary>
		/// Order cannot proceed yet.
		/// </summary>
		Blocked,

		Cancelled,

		/// <summary>
		/// Order should be considered
		/// immutable.
		/// </summary>
		Fulfilled,

		/// <summary>
		/// Order has been submitted 
		/// for fulfilment.   Order may
		/// still be mutated.
		/// </summary>
		InProgress,

		Refunded
	}
}
