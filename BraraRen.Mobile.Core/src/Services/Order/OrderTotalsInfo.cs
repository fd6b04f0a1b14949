namespace BraraRen.Mobile.Core.Services.Order
{
  /// <summary>
  /// What the totals panels show for an order, worked out once by MobileOrder.GetOrderTotalsInfo:
  /// display strings ("$TBC" where a price is not known yet) and the flags that show or hide each
  /// row. Settable, so a view can narrow a flag for itself.
  /// </summary>
  public class OrderTotalsInfo
  {
    public bool AnyMeds { get; set; }
    public bool AnyEcomItems { get; set; }
    public bool AnyEcomItemsThatArentNdss { get; set; }
    public int ItemCount { get; set; }
    public string ItemCountDisplay { get; set; }

    public string HeadlinePriceDisplay { get; set; }
    public string TotalPriceDisplay { get; set; }
    public string ItemsPriceDisplay { get; set; }

    public bool ShowScripts { get; set; }
    public string ScriptsLabelDisplay { get; set; }
    public string ScriptsPriceDisplay { get; set; }

    public bool ShowNdss { get; set; }
    public string NdssLabelDisplay { get; set; }
    public string NdssPriceDisplay { get; set; }

    public bool ShowNdssAndScripts { get; set; }
    public string NdssAndScriptLabelDisplay { get; set; }
    public string NdssAndScriptPriceDisplay { get; set; }

    public bool ShowDeliveryFee { get; set; }
    public string DeliveryTitle { get; set; }
    public string DeliveryPriceDisplay { get; set; }
    public bool DeliveryFeeMayBeWaived { get; set; }
    public bool ShowDeliveryFeeExplanation { get; set; }
    public string DeliveryFeeExplanation { get; set; }

    public bool ShowTBCExplanation { get; set; }
    public string TBCExplanation { get; set; }

    public bool ShowClickAndCollectExplanation { get; set; }
    public string ClickAndCollectExplanation { get; set; }
  }
}
