/*
 * Builds the order tab page as a three-row grid: a store header, a grouped list of order items,
 * and an order totals summary docked at the bottom. The list binds to the view model's
 * GroupedOrderItems. Each group key is a tuple of item kind and group name: the header shows the
 * name and may add a call-to-action view. The list spans both the items and summary rows, so the
 * summary sits over the list's lower part, and a 100-high footer adds blank space below the last
 * item. A subscription to the view model's store restyles the checkout button and is added to the
 * page's Disposables, and leaving the page collapses the summary.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Dashboard;
using BraraRen.Mobile.Core.Screens.Order.Cart;
using BraraRen.Mobile.Core.Screens.Order.Models;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using BraraRen.Mobile.Core.Controls.Header;
using BraraRen.Mobile.Core.Screens.Order.Views;
using BraraRen.Mobile.Core.Services.Order;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using ListView = Xamarin.Forms.ListView;

namespace BraraRen.Mobile.Core.Screens.Order
{
    /// <summary>
    /// Page for MyOrderViewModel. The base constructor takes the view model and styles, and the
    /// ViewModel, Styles, PageNameLabel and Disposables members used below come from that base.
    /// </summary>
    public class MyOrderPage : SelrefenPrimaryPage<MyOrderViewModel>
    {
        protected override bool ExpectedPresentationIsTabbedHint => true;
        protected override bool PreventStatusBarColourOnFirstOnAppearing => true;
        /// <summary>
        /// Filled by Assign(out) while the grid's children are built. It is assigned before the
        /// totals view is created, which is why the totals view constructor receives a non-null
        /// value. It spans all three rows.
        /// </summary>
        View SummaryViewExpandedBackground;
        /// <summary>
        /// Kept so the store subscription can restyle its ActionButton and OnDisappearing can
        /// collapse its Expander.
        /// </summary>
        OrderTotalsView orderTotalsView;
        public MyOrderPage(MyOrderViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            // The tab icon is made from a glyph string, and the page name label is set separately
            // from the title.
            Title = "myOrder";
            IconImageSource = TabIcon.Create("\ue0af");
            PageNameLabel.Text = "Order";

            // The header and summary rows size to their content and the items row takes the
            // remaining height. The order of the children matters: the grid draws later children
            // on top, so the expanded background lies above the list and below the totals view.
            Content = new Grid
                {
                    RowSpacing = 0,
                    RowDefinitions =
                        Rows.Define(
                            (OrderPageGridRow.StoreHeader, Auto),
                            (OrderPageGridRow.Items, Star),
                            (OrderPageGridRow.Summary, Auto)),
                    Children =
                    {
                        new OrderStoreHeaderView()
                        {
                            // This sets Command on the header's existing button.
                            // ViewModel.ChangeStoreCommand is read once, while the constructor
                            // runs, so a later change to that property would not reach the button.
                            ChangeButton =
                            {
                                Command = ViewModel.ChangeStoreCommand
                            }
                        }.Row(OrderPageGridRow.StoreHeader),
                        new ListView
                        {
                            BackgroundColor = Color.Transparent,
                            HasUnevenRows = true,
                            IsGroupingEnabled = true,
                            GroupHeaderTemplate = new DataTemplate(() =>
                            {
                                // The header cell reserves this height for the call-to-action
                                // view, which may or may not be present in each group header.
                                var addButtonHeight = 107;
                                // Each header's binding context is its group, so both bindings
                                // below read the group's Key, a (kind, name) tuple. The nameof on
                                // IGrouping only supplies the string "Key". For example, a
                                // Medication group whose name differs from the default name for
                                // that kind gets a name label and an empty ContentView.
                                return new AutoSizeHeaderCell(addButtonHeight, new StackLayout
                                {
                                    Children =
                                    {
                                        new Label
                                        {
                                            // The converter keeps only the name half of the key. A
                                            // key of (Ecom, "Groceries") shows "Groceries".
                                            TextColor = Styles.AppColours.GreyBlue,
                                            FontFamily = "Semibold"
                                        }
                                        .Bind(Label.TextProperty, nameof(IGrouping<string, string>.Key),
                                            convert: (ValueTuple<CanonicalOrderItemKind, string> x) => x.Item2)
                                        .FontSize(16)
                                        .Paddings(left: 20, right: 20, top: 10)
                                        .Margins(top: 8),
                                        new ContentView()
                                            .Bind(
                                                ContentPage.ContentProperty,
                                                nameof(IGrouping<string, string>.Key),
                                                convert: (ValueTuple<CanonicalOrderItemKind, string> x) =>
                                                {
                                                    // Every Ecom group gets the add-items prompt. A
                                                    // Medication group gets the add-medications prompt
                                                    // only when its name equals the default name for
                                                    // that kind, so only that one group shows the
                                                    // prompt. Any other group gets no content.
                                                    return x switch
                                                    {
                                                        (CanonicalOrderItemKind.Ecom, _) => new AddItemsCallToActionView(
                                                                imageURI: "star",
                                                                body: "Add items to your order and earn rewards points",
                                                                buttonText: "Add items")
                                                        {
                                                            Command = ViewModel.AddItemsCommand,
                                                        }.Margins(),
                                                        (CanonicalOrderItemKind.Medication, var groupName)
                                                            when groupName == OrderItemExtensions
                                                                .DefaultGroupNameForItemKind(x.Item1) =>
                                                            new AddItemsCallToActionView
                                                            (
                                                                imageURI: "\uf484",
                                                                body: "Add prescriptions or medications",
                                                                buttonText: "Add Medications"
                                                            )
                                                            {
                                                                Command = ViewModel.AddMedicationsCommand,
                                                            }.Margins(),
                                                        _ => null
                                                    };
                                                })
                                    }
                                })
                                    ;
                            }),
                            ItemTemplate = new CartOrderItemDataTemplateSelector(readOnly: false, wrapInViewCell: true),
                            Footer = new BoxView().Height(100),
                        }
                        .Invoke(x =>
                        {
                            // On iOS only, the separators run the full width of the list.
                            x.On<iOS>()
                                .SetSeparatorStyle(SeparatorStyle.FullWidth);
                        })
                        .Row(OrderPageGridRow.Items, OrderPageGridRow.Summary)
                        .Bind(ItemsView<Xamarin.Forms.Cell>.ItemsSourceProperty, nameof(ViewModel.GroupedOrderItems)),
                        OrderTotalsView.GetExpandedBackgroundView()
                            .RowSpan(3)
                            .Assign(out SummaryViewExpandedBackground),
                        new OrderTotalsView(autoStyleBasedOnItems: true, expandedBackgroundView: SummaryViewExpandedBackground) { BindingContext = ViewModel }
                            .Bottom()
                            .Row(OrderPageGridRow.Summary)
                            .Assign(out orderTotalsView)
                    }
                }.FillExpand();

                // Checkout is styled enabled only when the selected store offers online shopping.
                // Null stores are skipped, so the button keeps its last style until a store
                // arrives.
                this.WhenAnyValue(x => x.ViewModel.Store)
                    .WhereNotNull()
                    .ObserveOn(SynchronizationContext.Current)
                    .Subscribe(x =>
                    {
                        // The style is recomputed for each non-null store. Switching from a store
                        // with online shopping to one without therefore turns the button from
                        // Primary to Disabled. The callback is posted to the synchronization
                        // context that was current when the constructor ran.
                        orderTotalsView.ActionButton.SetStyle(
                            x.OnlineShoppingAvailable
                                ? SelrefenButtonStyle.Primary
                                : SelrefenButtonStyle.Disabled);
                    })
                    .DisposeWith(Disposables);
        }

        /// <summary>
        /// Nothing is torn down here. The store subscription lives in Disposables, so it keeps
        /// running while the page is hidden and only the summary's expanded state is reset.
        /// </summary>
        protected override void OnDisappearing()
        {
            // The base page's disappearing logic runs first, and the expander is collapsed after
            // it.
            base.OnDisappearing();
            // Expander may be null if the totals view is not yet built. Collapsing it means the
            // page always reopens with the summary closed.
            if (orderTotalsView?.Expander != null)
            {
                // set expander to 'closed' when page loses focus
                orderTotalsView.Expander.IsExpanded = false;
            }
        }
    }
}
