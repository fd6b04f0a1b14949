/*
 * Extends the shared order DTO with client-side checkout state and raises PropertyChanged when
 * that state changes. The constructor takes an order from the server and replaces its raw items
 * with typed subclasses based on each item's Source. It works out the collection method from that
 * order, then copies the user's checkout choices across from an earlier MobileOrder if one is
 * given. GetStateOf answers per-product questions against OrderItems. GetOrderTotalsInfo splits
 * the items into scripts, NDSS and everything else, and turns them into display strings. It uses
 * GetFeeForDelivery to classify the delivery fee.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Humanizer;
using BraraRen.DTO.Markers;
using BraraRen.DTO.StoreLookup;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Order.Photo;
using ShoppingApi.Shared.DTO.DeliveryOptions;
using ShoppingApi.Shared.DTO.Order;
using ShoppingApi.Shared.DTO.Product;
using ShoppingApi.Shared.Enum;

namespace BraraRen.Mobile.Core.Services.Order
{
  public record MobileOrder : ShoppingApi.Shared.DTO.Order.Order, INotifyPropertyChanged
  {
    private DeliveryFeesDTO deliveryFees;
    private StoreStubDTO store;
    private decimal? deliveryFeeFreeThreshold;
    private DeliveryOptionDTO deliveryOption;
    private CreateOrderPaymentDTO _paymentDetails;
    /// <summary>
    /// Starts as Click; the constructor may replace it with Choice, Address or a value carried over
    /// from a previous order.
    /// </summary>
    private OrderConsignmentKind _collectionMethod = OrderConsignmentKind.Click;
    private OrderConsignment _billTo;
    private OrderConsignment _shipTo;
    private bool _myDeliveryAddressIsAlsoMyBillingAddress = true;
    private decimal? _deliveryFee;
    private string _deliveryZone;
    private string _rewardsNumber;
    private bool _burnLoyaltyPoints;
    private string _coupon;
    private string _notes;
    private bool _genericBrandPreferred;
    private bool _callToDiscussOrder;
    private bool _orderContainsPharmacistOnlyMedicines;
    private bool _agreeToPharmacistOnlyMedicinesRequirement;

    /// <summary>
    /// Leaves every field at its initializer, so CollectionMethod stays Click and
    /// MyDeliveryAddressIsAlsoMyBillingAddress stays true, and no item conversion happens.
    /// </summary>
    public MobileOrder()
    {
    }

    /// <summary>
    /// Plain setter with no notification, as with Store, DeliveryZone, DeliveryOption and
    /// DeliveryFeeFreeThreshold; bound views will not see these change.
    /// </summary>
    public DeliveryFeesDTO DeliveryFees
    {
      get => this.deliveryFees;
      set => this.deliveryFees = value;
    }

    public StoreStubDTO Store
    {
      get => this.store;
      set => this.store = value;
    }

    public string RewardsNumber
    {
      get => this._rewardsNumber;
      set => this.SetField<string>(ref this._rewardsNumber, value, nameof (RewardsNumber));
    }

    public bool BurnLoyaltyPoints
    {
      get => this._burnLoyaltyPoints;
      set => this.SetField<bool>(ref this._burnLoyaltyPoints, value, nameof (BurnLoyaltyPoints));
    }

    public string Coupon
    {
      get => this._coupon;
      set => this.SetField<string>(ref this._coupon, value, nameof (Coupon));
    }

    public string Notes
    {
      get => this._notes;
      set => this.SetField<string>(ref this._notes, value, nameof (Notes));
    }

    public bool GenericBrandPreferred
    {
      get => this._genericBrandPreferred;
      set => this.SetField<bool>(ref this._genericBrandPreferred, value, nameof (GenericBrandPreferred));
    }

    public bool CallToDiscussOrder
    {
      get => this._callToDiscussOrder;
      set => this.SetField<bool>(ref this._callToDiscussOrder, value, nameof (CallToDiscussOrder));
    }

    /// <summary>
    /// True only while the server status is exactly "draft"; it selects between the draft and
    /// submitted branches in GetOrderTotalsInfo.
    /// </summary>
    public bool IsNewOrder => this.Status == "draft";

    public bool OrderContainsPharmacistOnlyMedicines
    {
      get => this._orderContainsPharmacistOnlyMedicines;
      set => this.SetField<bool>(ref this._orderContainsPharmacistOnlyMedicines, value, nameof (OrderContainsPharmacistOnlyMedicines));
    }

    public bool AgreeToPharmacistOnlyMedicinesRequirement
    {
      get => this._agreeToPharmacistOnlyMedicinesRequirement;
      set => this.SetField<bool>(ref this._agreeToPharmacistOnlyMedicinesRequirement, value, nameof (AgreeToPharmacistOnlyMedicinesRequirement));
    }

    public OrderConsignmentKind CollectionMethod
    {
      get => this._collectionMethod;
      set => this.SetField<OrderConsignmentKind>(ref this._collectionMethod, value, nameof (CollectionMethod));
    }

    public OrderConsignment BillTo
    {
      get => this._billTo;
      // Also writes the value into the inherited BillTo, so both properties hold the same
      // consignment. The base is written on every set, but notification fires only when the
      // private field differs.
      set => this.SetField<OrderConsignment>(ref this._billTo, base.BillTo = value, nameof (BillTo));
    }

    public bool MyDeliveryAddressIsAlsoMyBillingAddress
    {
      get => this._myDeliveryAddressIsAlsoMyBillingAddress;
      set => this.SetField<bool>(ref this._myDeliveryAddressIsAlsoMyBillingAddress, value, nameof (MyDeliveryAddressIsAlsoMyBillingAddress));
    }

    public OrderConsignment ShipTo
    {
      get => this._shipTo;
      // Mirrors into the inherited ShipTo in the same way as BillTo.
      set => this.SetField<OrderConsignment>(ref this._shipTo, base.ShipTo = value, nameof (ShipTo));
    }

    public decimal? DeliveryFee
    {
      get => this._deliveryFee;
      set => this.SetField<decimal?>(ref this._deliveryFee, value, nameof (DeliveryFee));
    }

    public string DeliveryZone
    {
      get => this._deliveryZone;
      set => this._deliveryZone = value;
    }

    /// <summary>
    /// Raises PropertyChanged on every set, even when the value is unchanged, because it bypasses
    /// SetField's equality check.
    /// </summary>
    public string PaymentMethod
    {
      get => base.PaymentMethod;
      set
      {
        base.PaymentMethod = value;
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof (PaymentMethod)));
      }
    }

    /// <summary>
    /// Excluded from System.Text.Json serialization, so payment details are not written out with
    /// the order.
    /// </summary>
    [JsonIgnore]
    public CreateOrderPaymentDTO PaymentDetails
    {
      get => this._paymentDetails;
      set => this.SetField<CreateOrderPaymentDTO>(ref this._paymentDetails, value, nameof (PaymentDetails));
    }

    public DeliveryOptionDTO DeliveryOption
    {
      get => this.deliveryOption;
      set => this.deliveryOption = value;
    }

    public decimal? DeliveryFeeFreeThreshold
    {
      get => this.deliveryFeeFreeThreshold;
      set => this.deliveryFeeFreeThreshold = value;
    }

    /// <summary>
    /// Only items the constructor wrapped as NdssOrderItem count here. A null OrderItems gives
    /// false.
    /// </summary>
    public bool HasNdssItem
    {
      get
      {
        HashSet<OrderItem> orderItems = this.OrderItems;
        if (orderItems == null)
          return false;
        return orderItems.Any<OrderItem>((System.Func<OrderItem, bool>) (x => x is NdssOrderItem));
      }
    }

    /// <summary>
    /// Requires Store and its Traits to be non-null, since both are dereferenced directly.
    /// </summary>
    public bool CanStoreBurnLoyaltyPoints => this.Store.Traits.EcommerceBurnLoyaltyPoints;

    /// <summary>
    /// base(other) copies the server order. The photo-script factory turns an image identifier and
    /// size into a getter that opens the stream later, given a CancellationToken.
    /// </summary>
    public MobileOrder(
      MobileOrder previous,
      StoreStubDTO store,
      DeliveryFeesDTO fees,
      ShoppingApi.Shared.DTO.Order.Order other,
      Func<string, PhotoScriptItemImageKind, Func<CancellationToken, Task<MemoryStream>>> photoScriptImageStreamFactory)
      : base(other)
    {
      this.DeliveryFees = fees;
      this.Store = store;
      if (this.OrderItems != null)
      {
        if (other.IsNewOrder())
        {
          // Loops over a ToList snapshot because the HashSet is changed inside the loop. Changing
          // a set while enumerating it directly would throw. Each matching item is removed and
          // re-added as its typed subclass; items with any other Source are left as they are.
          foreach (OrderItem orderItem in this.OrderItems.ToList<OrderItem>())
          {
            if (orderItem.Source == "ecommerce")
            {
              this.OrderItems.Remove(orderItem);
              this.OrderItems.Add((OrderItem) new EcommerceOrderItem(orderItem));
            }
            else if (orderItem.Source == "ndss")
            {
              this.OrderItems.Remove(orderItem);
              this.OrderItems.Add((OrderItem) new NdssOrderItem(orderItem));
            }
            else if (orderItem.Source == "photo_script")
            {
              this.OrderItems.Remove(orderItem);
              string sourceIdentifier = orderItem.SourceIdentifier;
              // Calls the factory twice per photo script, once for the full-size image and once
              // for the thumbnail, both keyed by SourceIdentifier. Only functions are stored, so
              // no image is read here.
              this.OrderItems.Add((OrderItem) new PhotoScriptOrderItem(orderItem)
              {
                ImageIdentifier = orderItem.SourceIdentifier,
                ImageStreamGetter = photoScriptImageStreamFactory(sourceIdentifier, PhotoScriptItemImageKind.Fullsize),
                ThumbnailStreamGetter = photoScriptImageStreamFactory(sourceIdentifier, PhotoScriptItemImageKind.Thumbnail)
              });
            }
          }
        }
        else
        {
          // Submitted orders convert only ecommerce items; NDSS and photo-script lines stay plain
          // OrderItem instances.
          foreach (OrderItem orderItem in this.OrderItems.ToList<OrderItem>())
          {
            if (orderItem.Source == "ecommerce")
            {
              this.OrderItems.Remove(orderItem);
              EcommerceOrderItem ecommerceOrderItem = new EcommerceOrderItem(orderItem);
              // With no product data, builds details from the line itself. For example,
              // PriceIncludingTax null and PriceExcludingTax 9.50 gives Price 9.50; both null
              // gives 0. MaxPurchaseQuantity is set to the ordered quantity.
              if (ecommerceOrderItem.Data == null)
              {
                StoreProductDetailsDTO dataProxy = new StoreProductDetailsDTO();
                dataProxy.Name = orderItem.Name;
                dataProxy.Price = orderItem.PriceIncludingTax ?? orderItem.PriceExcludingTax ?? 0.0M;
                dataProxy.MaxPurchaseQuantity = new int?(orderItem.Quantity);
                ecommerceOrderItem.Data = dataProxy;
              }
              this.OrderItems.Add((OrderItem) ecommerceOrderItem);
            }
          }
        }
      }
      // base(other) filled only the inherited consignments. Routing them through this class's
      // setters fills the private fields behind the ShipTo and BillTo getters and raises
      // notifications.
      OrderConsignment shipTo = base.ShipTo;
      if (shipTo != null)
        this.ShipTo = shipTo;
      OrderConsignment billTo = base.BillTo;
      if (billTo != null)
        this.BillTo = billTo;
      // On a draft, Choice is chosen unless DeliveryProvider is "none" and DeliveryProviderData
      // has a value. For example, provider "none" with data present keeps the default Click.
      if (other.IsNewOrder())
      {
        if (other.DeliveryProvider != "none" || !other.DeliveryProviderData.HasValue)
          this.CollectionMethod = OrderConsignmentKind.Choice;
      }
      else
      {
        // A submitted order is Address when it has a ShipTo, otherwise Click. It also takes the
        // stored fee.
        this.CollectionMethod = other.ShipTo != null ? OrderConsignmentKind.Address : OrderConsignmentKind.Click;
        this.DeliveryFee = other.DeliveryFee;
      }
      // Runs after the server-derived values, so the user's earlier choices win, including
      // CollectionMethod and both addresses. Store and DeliveryFees still come from the
      // parameters. The pharmacist-only flag is recomputed below rather than copied.
      if (previous != (MobileOrder) null)
      {
        this.RewardsNumber = previous.RewardsNumber;
        this.Coupon = previous.Coupon;
        this.CollectionMethod = previous.CollectionMethod;
        this.BillTo = previous.BillTo;
        this.ShipTo = previous.ShipTo;
        this.DeliveryFee = previous.DeliveryFee;
        this.PaymentMethod = previous.PaymentMethod;
        this.PaymentDetails = previous.PaymentDetails;
        this.MyDeliveryAddressIsAlsoMyBillingAddress = previous.MyDeliveryAddressIsAlsoMyBillingAddress;
        this.GenericBrandPreferred = previous.GenericBrandPreferred;
        this.CallToDiscussOrder = previous.CallToDiscussOrder;
        this.AgreeToPharmacistOnlyMedicinesRequirement = previous.AgreeToPharmacistOnlyMedicinesRequirement;
        this.Notes = previous.Notes;
        this.DeliveryOption = previous.DeliveryOption;
        this.DeliveryFeeFreeThreshold = previous.DeliveryFeeFreeThreshold;
      }
      // Without items the pharmacist-only flag keeps its false default.
      if (this.OrderItems == null)
        return;
      // True when any ecommerce item's product data marks it pharmacist-only; a null Data or
      // Extensions counts as false. This runs after conversion, so ecommerce items are already
      // EcommerceOrderItem.
      this.OrderContainsPharmacistOnlyMedicines = this.OrderItems.Any<OrderItem>((System.Func<OrderItem, bool>) (x =>
      {
        EcommerceOrderItem ecommerceOrderItem = x as EcommerceOrderItem;
        if (ecommerceOrderItem == null)
          return false;
        bool? isPharmacistOnly = ecommerceOrderItem.Data?.Extensions?.IsPharmacistOnly;
        return isPharmacistOnly.GetValueOrDefault();
      }));
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    /// <summary>
    /// Returns false and raises nothing when the default comparer finds the values equal. For
    /// reference types such as OrderConsignment, that depends on their Equals.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
      if (EqualityComparer<T>.Default.Equals(field, value))
        return false;
      field = value;
      this.OnPropertyChanged(propertyName);
      return true;
    }

    /// <summary>
    /// The state of the procurable's QualifiedIdentifier; see GetStateOf.
    /// </summary>
    public OrderItemState GetStateOfProcurable(IProcurable procurable) => this.GetStateOf(procurable.QualifiedIdentifier);

    /// <summary>
    /// Matches the first item whose qualified identifier equals the argument. OrderItems must be
    /// non-null, because LINQ throws on a null source.
    /// </summary>
    public OrderItemState GetStateOf(string qualifiedIdentifier)
    {
      OrderItem orderItem1 = this.OrderItems.FirstOrDefault<OrderItem>((System.Func<OrderItem, bool>) (x => x.GetQualifiedIdentifier() == qualifiedIdentifier));
      if (orderItem1 == null)
        return new OrderItemState()
        {
          Status = ItemInOrderStatus.NotInOrder,
          QualifiedProcurementCode = qualifiedIdentifier
        };
      OrderItemState orderItem = new OrderItemState();
      orderItem.Status = ItemInOrderStatus.InOrder;
      orderItem.Quantity = orderItem1.Quantity;
      orderItem.QualifiedProcurementCode = orderItem1.GetQualifiedIdentifier();
      OrderItemState stateOfProcurable = orderItem;
      // Items that expose IMaxPurchaseQuantity report their own limit; any other item is capped at
      // 1.
      IMaxPurchaseQuantity purchaseQuantity = orderItem1 as IMaxPurchaseQuantity;
      int? nullable = purchaseQuantity != null ? new int?(purchaseQuantity.MaxPurchaseQuantity) : new int?(1);
      stateOfProcurable.MaxQuantity = nullable;
      return stateOfProcurable;
    }

    /// <summary>
    /// Requires OrderItems to be non-null. Prices are tax-inclusive throughout, and "$TBC" stands
    /// in for any total that depends on an unpriced medication.
    /// </summary>
    public OrderTotalsInfo GetOrderTotalsInfo()
    {
      MobileOrder o = this;
      // Medications are items of canonical kind Medication plus all NDSS items; this feeds
      // AnyMeds.
      IEnumerable<OrderItem> medications = o.OrderItems.Where<OrderItem>((System.Func<OrderItem, bool>) (x => x.GetCanonicalOrderItemKind() == CanonicalOrderItemKind.Medication || x.GetOrderItemKind() == OrderItemKind.Ndss));
      bool flag1 = medications.Any<OrderItem>();
      // Scripts are the electronic, paper and photo kinds among medications. flag3 is true only
      // when there is at least one script and every script has a tax-inclusive price.
      List<OrderItem> list = medications.Where<OrderItem>((System.Func<OrderItem, bool>) (x =>
      {
        OrderItemKind orderItemKind = x.GetOrderItemKind();
        return orderItemKind == OrderItemKind.ElectronicScript || orderItemKind == OrderItemKind.PaperScript || orderItemKind == OrderItemKind.PhotoScript;
      })).ToList<OrderItem>();
      bool flag2 = list.Any<OrderItem>();
      bool flag3 = flag2 && list.All<OrderItem>((System.Func<OrderItem, bool>) (m =>
      {
        decimal? includingTax = m.PriceIncludingTax;
        return includingTax.HasValue;
      }));
      // Sum skips null prices, so an unpriced script adds nothing here; flag3 then keeps the shown
      // amount as "$TBC".
      decimal num1 = !flag2 ? 0M : list.Sum<OrderItem>((Func<OrderItem, decimal?>) (x => x.PriceIncludingTax)).GetValueOrDefault();
      List<OrderItem> orderList = medications.Where<OrderItem>((System.Func<OrderItem, bool>) (x => x.GetOrderItemKind() == OrderItemKind.Ndss)).ToList<OrderItem>();
      bool flag4 = orderList.Any<OrderItem>();
      bool flag5 = flag4 && orderList.All<OrderItem>((System.Func<OrderItem, bool>) (m =>
      {
        decimal? includingTax = m.PriceIncludingTax;
        return includingTax.HasValue;
      }));
      decimal num2 = !flag4 ? 0M : orderList.Sum<OrderItem>((Func<OrderItem, decimal?>) (x => x.PriceIncludingTax)).GetValueOrDefault();
      // The combined total is known only when scripts are all priced and NDSS is absent or all
      // priced. With no scripts, flag3 is false, so even fully priced NDSS-only orders show "$TBC"
      // for the combined and grand totals.
      bool flag6 = flag3 && (!flag4 || flag5);
      decimal num3 = num1 + num2;
      bool flag7 = flag2 & flag4;
      // Everything that isn't a script or NDSS. For example, an items total of 40 with 15 of
      // medications gives 25. It is null when OrderItemsTotalIncludingTax is null.
      decimal? otherItemsTotal = o.OrderItemsTotalIncludingTax - num3;
      bool flag8 = o.OrderItems.Any<OrderItem>((System.Func<OrderItem, bool>) (x => x.GetCanonicalOrderItemKind() == CanonicalOrderItemKind.Ecom));
      // Ecommerce items that aren't NDSS; this decides whether the headline splits into a known
      // part plus a pending part.
      bool flag9 = o.OrderItems.Any<OrderItem>((System.Func<OrderItem, bool>) (x => x.GetCanonicalOrderItemKind() == CanonicalOrderItemKind.Ecom && x.GetOrderItemKind() != OrderItemKind.Ndss));
      int num5 = o.OrderItems.Sum<OrderItem>((Func<OrderItem, int>) (x => x.Quantity));
      string scriptLabel = "Scripts";
      string ndssLabel = "NDSS";
      string ndssAndScriptsLabel = "NDSS & Scripts";
      string str1 = scriptLabel + " (inc. GST)";
      string str2 = flag3 ? num1.ToDollarCurrencyString() : "$TBC";
      string str3 = ndssLabel + " (inc. GST)";
      string str4 = flag5 ? num2.ToDollarCurrencyString() : "$TBC";
      string str5 = ndssAndScriptsLabel + " (inc. GST)";
      string str6 = flag6 ? num3.ToDollarCurrencyString() : "$TBC";
      string str7;
      // Suffix for the headline: scripts and NDSS give "$TBC", scripts alone "Scripts", NDSS alone
      // "NDSS", and no medications an empty string.
      if (!flag1)
        str7 = "";
      else
        str7 = flag2 ? (flag4 ? "$TBC" : "Scripts") : (flag4 ? "NDSS" : "");
      string str8 = str7;
      // A null other-items total falls back to "$0.00".
      string str9 = otherItemsTotal.HasValue ? ((double) otherItemsTotal.GetValueOrDefault()).ToDollarCurrencyString() : (string) null;
      if (str9 == null)
        str9 = "$0.00";
      string str10 = str9;
      // Humanizer pluralizes the phrase, so 3 yields "3 items" while 1 keeps "1 item".
      string str12 = num5 == 1 ? string.Format("{0} item", (object) num5) : string.Format("{0} item", (object) num5).Pluralize(false);
      string str13 = "$TBC – The price will be confirmed once dispensed/fulfilled to ensure you get the full range of savings you are entitled to.";
      string str14 = "*While we aim to have your order ready within 2 business hours, this is not always possible.  You will be notified when your order is ready for collection.";
      bool flag10 = o.CollectionMethod == OrderConsignmentKind.Click;
      ValueTuple<decimal, OrderDeliveryFeeKind> feeForDelivery = this.GetFeeForDelivery(flag1, this.DeliveryFee, this.DeliveryFeeFreeThreshold);
      decimal deliveryFeeAmount = feeForDelivery.Item1;
      OrderDeliveryFeeKind deliveryFee1 = feeForDelivery.Item2;
      decimal? nullable6 = o.DeliveryFee;
      decimal num6 = 0M;
      // On a submitted order any positive stored fee replaces the computed amount, whatever kind
      // was returned. A draft keeps the computed amount, which agrees with the label its kind
      // drives: 0 when not delivered or waived.
      if (!this.IsNewOrder & nullable6.GetValueOrDefault() > num6 & nullable6.HasValue)
      {
        nullable6 = o.DeliveryFee;
        deliveryFeeAmount = nullable6.Value;
      }
      string str15;
      // Drafts label the fee by its kind; any kind outside the four handled throws. Submitted
      // orders always show the amount.
      if (this.IsNewOrder)
      {
        switch (deliveryFee1)
        {
          case OrderDeliveryFeeKind.NotDelivery:
            str15 = "";
            break;
          case OrderDeliveryFeeKind.Waived:
            str15 = "FREE";
            break;
          case OrderDeliveryFeeKind.MightBeWaived:
            str15 = "$TBC";
            break;
          case OrderDeliveryFeeKind.Fee:
            str15 = deliveryFeeAmount.ToDollarCurrencyString();
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
      }
      else
        str15 = deliveryFeeAmount.ToDollarCurrencyString();
      string str16 = str15;
      // Uses the delivery option's short title when one is set, otherwise "Delivery".
      string str17 = o.DeliveryOption?.OverrideShortTitle ?? "Delivery";
      decimal? freeThreshold = o.DeliveryFeeFreeThreshold;
      // The fee row needs a delivery kind and a ship-to address.
      bool showDeliveryFee = deliveryFee1 != OrderDeliveryFeeKind.NotDelivery && o.ShipTo != null;
      // The waiver note needs the MightBeWaived kind and a threshold above zero.
      bool deliveryFeeMayBeWaived = deliveryFee1 == OrderDeliveryFeeKind.MightBeWaived && freeThreshold.HasValue && freeThreshold.GetValueOrDefault() > 0M;
      string deliveryExplanation = deliveryFeeMayBeWaived ? str17 + "* - The delivery will be free if the total amount of your order is over " + (freeThreshold.HasValue ? freeThreshold.GetValueOrDefault().ToDollarCurrencyStringWithoutCentsIfWhole() : (string) null) + " once scripts dispensed, if under " + (freeThreshold.HasValue ? freeThreshold.GetValueOrDefault().ToDollarCurrencyStringWithoutCentsIfWhole() : (string) null) + ", delivery may be charged at " + deliveryFeeAmount.ToDollarCurrencyString() + "." : (string) null;
      // Adds medications, other items and delivery in double. For example, 15 + 25 + 5 gives 45.
      double totalPrice = (double) num3 + (double) otherItemsTotal.GetValueOrDefault() + (double) deliveryFeeAmount;
      string str18;
      // The grand total is shown unless there are medications whose prices aren't all known.
      if (!flag1 || flag6)
        str18 = totalPrice.ToDollarCurrencyString() ?? "$0.00";
      else
        str18 = "$TBC";
      string str19 = str18;
      // With medications, non-NDSS ecommerce items and unknown medication prices, the headline
      // shows the other-items amount followed by " + " and the suffix. For example, 25 with
      // scripts only gives the formatted 25 then " + Scripts". Otherwise it equals the total.
      string str20 = !flag1 || !flag9 || flag6 ? str19 : (!otherItemsTotal.HasValue ? (string) null : otherItemsTotal.GetValueOrDefault().ToDollarCurrencyString()) + " + " + str8;
      bool flag11 = flag10;
      return new OrderTotalsInfo()
      {
        AnyMeds = flag1,
        AnyEcomItems = flag8,
        AnyEcomItemsThatArentNdss = flag9,
        ItemCount = num5,
        HeadlinePriceDisplay = str20,
        TotalPriceDisplay = str19,
        ItemsPriceDisplay = str10,
        ScriptsLabelDisplay = str1,
        ScriptsPriceDisplay = str2,
        ShowScripts = flag2,
        ShowNdssAndScripts = flag7,
        NdssLabelDisplay = str3,
        NdssPriceDisplay = str4,
        NdssAndScriptLabelDisplay = str5,
        NdssAndScriptPriceDisplay = str6,
        ShowNdss = flag4,
        DeliveryPriceDisplay = str16,
        ItemCountDisplay = str12,
        TBCExplanation = str13,
        ShowDeliveryFee = showDeliveryFee,
        DeliveryTitle = str17,
        DeliveryFeeMayBeWaived = deliveryFeeMayBeWaived,
        DeliveryFeeExplanation = deliveryExplanation,
        ShowTBCExplanation = flag1 && !flag6,
        ShowDeliveryFeeExplanation = deliveryFeeMayBeWaived && deliveryExplanation != null,
        ClickAndCollectExplanation = str14,
        ShowClickAndCollectExplanation = flag11
      };
    }

    /// <summary>
    /// The caller passes this.DeliveryFee, so the amount returned below matches the deliveryFee
    /// argument in that call.
    /// </summary>
    private (decimal deliveryFeeAmount, OrderDeliveryFeeKind deliveryFee) GetFeeForDelivery(
      bool anyMeds,
      decimal? deliveryFee,
      decimal? deliveryFeeWaiveThreshold)
    {
      // Click and collect never carries a fee.
      if (this.CollectionMethod == OrderConsignmentKind.Click)
        return (0M, OrderDeliveryFeeKind.NotDelivery);
      decimal? nullable1;
      decimal? nullable2;
      if (deliveryFeeWaiveThreshold.HasValue)
      {
        nullable1 = this.OrderItemsTotalIncludingTax;
        nullable2 = deliveryFeeWaiveThreshold;
        // A null items total makes this comparison false, so the check falls through to the fee
        // rules. For example, a total of 60 against a threshold of 50 is waived.
        if (nullable1.GetValueOrDefault() >= nullable2.GetValueOrDefault() & (nullable1.HasValue & nullable2.HasValue))
          return (0M, OrderDeliveryFeeKind.Waived);
      }
      // A missing or zero fee is reported as Waived rather than Fee.
      if (!deliveryFee.HasValue || deliveryFee.GetValueOrDefault() == 0M)
        return (0M, OrderDeliveryFeeKind.Waived);
      // When medications are present, the final total is not yet known and could still reach the
      // threshold, so the fee is marked MightBeWaived.
      if (anyMeds)
      {
        nullable2 = this.DeliveryFee;
        return (nullable2.GetValueOrDefault(), OrderDeliveryFeeKind.MightBeWaived);
      }
      nullable2 = this.DeliveryFee;
      return (nullable2.GetValueOrDefault(), OrderDeliveryFeeKind.Fee);
    }
  }
}
