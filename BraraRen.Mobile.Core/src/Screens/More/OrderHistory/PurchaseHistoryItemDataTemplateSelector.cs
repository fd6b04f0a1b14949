/*
 * Picks a purchase history cell template per item. In-store purchases get a cell that, when
 * touched, runs the view model's PurchaseSelectedCommand with the cell's purchase summary. Every
 * other purchase gets the same cell with no touch action.
 */
using System;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.More.OrderHistory.Models;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.More.OrderHistory
{
    public class PurchaseHistoryItemDataTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate _noActionTemplate;
        private readonly DataTemplate _digitalReceiptTemplate;

        public PurchaseHistoryItemDataTemplateSelector(MyPurchaseHistoryViewModel viewModel)
        {
            _noActionTemplate = new DataTemplate(() =>
            {
                var transactionCell = new PurchaseHistoryCell();

                return transactionCell;
            });

            _digitalReceiptTemplate = new DataTemplate(() =>
            {
                var transactionCell = new PurchaseHistoryCell();

                return transactionCell.WithNativeTouchEffect(x => viewModel.PurchaseSelectedCommand.Execute((CustomerPurchaseSummaryModel)x.BindingContext).Subscribe().AsTask());
            });
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // An item that is not a CustomerPurchaseSummaryModel throws InvalidCastException, and
            // a null item throws on the PurchaseKind read.
            var transactionSummaryModel = (CustomerPurchaseSummaryModel)item;

            // The comparison is exact and case-sensitive, so null or any other kind falls through
            // to the no-action template.
            if (transactionSummaryModel.PurchaseKind == "in_store")
            {
                return _digitalReceiptTemplate;
            }

            return _noActionTemplate;
        }
    }
}
