/*
 * Builds a page that lists a store's medications grouped by customer and due status, where tapping
 * a medication toggles it in the order and a Continue panel slides into view once medications
 * arrive. The store name, the grouped list, the loading and empty states and the button label are
 * all bound to the view model (Store.Name, GroupedMeds, Medications, SelectedItemsCount). The two
 * reactive subscriptions at the end of the constructor are tied to the page's Disposables, and
 * they rely on ProceedButton and ProceedPanel having already been assigned while Content was being
 * built.
 */
using Layout = Xamarin.Forms.Layout;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Reload;
using BraraRen.Mobile.Core.Screens.Medication.Views;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.DTO.Medication;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using ReactiveUI;

namespace BraraRen.Mobile.Core.Screens.Order.AddAllDue
{
    [ReloadParameter("StoreId", "xgQApHt2ygE")]
    [ReloadParameter("UseCachedMedicationsList", false)]
    public class AddMedsToMyOrderPage : SelrefenDetailPage<AddMedsToMyOrderViewModel>
    {
        CollectionView ItemsCollectionView;
        /// <summary>
        /// Set through Assign(out ...) while Content is built, so the SelectedItemsCount
        /// subscription must be created after Content.
        /// </summary>
        Button ProceedButton;
        /// <summary>
        /// The panel holding the Continue button; it starts 200 units lower and is moved back to
        /// zero by the Medications subscription.
        /// </summary>
        View ProceedPanel;

        public AddMedsToMyOrderPage(
            AddMedsToMyOrderViewModel viewModel, 
            IStyles styles) :
            base(viewModel, styles)
        {
            BackgroundColor = Color.White;

            ShouldRemoveBottomPadding = true;

            // The "info-circle" text is a glyph name drawn by the fa6-solid font, and the native
            // touch effect runs ShowInfoCommand when it is tapped.
            RightContentView = new Label { Text = "info-circle", Padding = 4, FontSize = 24, FontFamily = "fa6-solid", TextColor = Color.White }.Right().CenterVertical().WithNativeTouchEffect(ViewModel.ShowInfoCommand);

            SetHeaderStyle(SelrefenDetailPageHeaderStyle.CompactWithRightContent, "Add Meds to my order");
            // The back button shows a close glyph and runs PopCommand instead of default
            // navigation.
            TopHeaderBackButtonView.SetGlyph("close");
            TopHeaderBackButtonView.Command = ViewModel.PopCommand;

            // Vertical layout with no spacing: a store name row, the grouped medication list, then
            // the Continue panel.
            Content = new StackLayout 
            {
                Spacing = 0,
                Children = { 
                    new StackLayout { 
                        Orientation = StackOrientation.Horizontal, 
                        BackgroundColor = Color.White, 
                        Children = { 
                            new Label { FontFamily = "fa6-solid", FontSize = 15, Text = "store" }
                                .CenterVertical()
                                .TextCenterVertical()
                                .Margins(right: 5), 
                            new Label { FontSize = 16, FontFamily = "Semibold",  }.CenterVertical().CenterVertical().TextCenterVertical().Left().TextLeft()
                                .Bind("Store.Name", convert: (string x) => {
                                    // Removes a fixed prefix and its trailing space from the store
                                    // name, so a name that starts with that prefix shows only what
                                    // follows it.
                                    return x.Replace("MelveNor Zalretor ", "");
                                })
                        }
                    }.Padding(20, 10),
                    new CollectionView { 
                        Header = new BoxView().Height(0),
                        IsGrouped = true, 
                        ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
                        GroupHeaderTemplate = new DataTemplate(() => {

                            // Each group header has two labels: one showing the customer's given
                            // name plus "'s Medications", and one showing the status heading. The
                            // customer label is visible only when the group is non-null and
                            // ShowCustomerHeaderForMedicationStatus allows it for that customer
                            // and status; a Due group reads "Medications due" and any other status
                            // reads "Medications available to order".
                            return new StackLayout 
                            {
                                Spacing = 0,
                                Children = {
                                    new Label { 
                                        FontSize = 16,
                                        TranslationX = -1,
                                        BackgroundColor = Color.FromHex("#0054A6"), 
                                        TextColor = Color.White,
                                        VerticalTextAlignment = TextAlignment.Center
                                    }
                                    .Bind<Label, AddMedicationsGroup, string>("Key", convert: g => g.Customer.GivenName + "'s Medications")
                                    .Bind<Label, AddMedicationsGroup, bool>(Label.IsVisibleProperty, "Key", convert: g => g != null && ViewModel.ShowCustomerHeaderForMedicationStatus(g.Customer.CustomerId, g.Status))
                                    .Padding(24,8),
                                    new Label { TextColor = Styles.AppColours.GreyBlue, FontFamily = "Semibold" }
                                        .Bind<Label, AddMedicationsGroup, string>("Key", convert: (x) => x.Status == AddMedsToOrderMedicationStatus.Due ? "Medications due" : "Medications available to order")
                                        .FontSize(16)
                                        .Paddings(20,10, 20, 0)
                                }
                            };
                        }) ,
                        GroupFooterTemplate = new DataTemplate(() => new BoxView().Height(10)),
                        ItemTemplate = new DataTemplate(() => {

                            // The tap passes the cell's bound item itself (parameter path ".") to
                            // ToggleMedicationInOrderCommand on the view model. When there are no
                            // items, the empty view shows a spinner while Medications is null and
                            // shows the no-medications message when it is an empty list.
                            return new MedicationCell()
                                .BindTapGesture(nameof(ViewModel.ToggleMedicationInOrderCommand), commandSource: ViewModel, parameterPath: ".");
                        }),
                        ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepScrollOffset,
                        EmptyView = new Grid
                        {
                            Children = {
                                new ActivityIndicator { IsRunning = true }
                                    .Center()
                                    .Bind(
                                        Label.IsVisibleProperty, 
                                        nameof(ViewModel.Medications), 
                                        convert: (object x) => x == null),
                                new Label { Text = "There are no medications available at this store", FontSize = 14 }
                                    .Padding(34, 10)
                                    .Bind(
                                        Label.IsVisibleProperty, 
                                        nameof(ViewModel.Medications), 
                                        convert: (List<MedicationDTO> meds) => meds != null && !meds.Any() )
                            }
                        }
                      
                    }.Bind(ItemsView.ItemsSourceProperty, nameof(ViewModel.GroupedMeds)).Assign(out ItemsCollectionView).Row(1),
                    new ContentView { 
                        TranslationY = 200,
                        BackgroundColor = Color.White,
                        Content = new Button { Text = "Continue", Command = ViewModel.ContinueCommand }.Assign(out ProceedButton).Margins(20, 20, 20, 0),

                    }.Row(3).Assign(out ProceedPanel),
                }
            };

            // SynchronizationContext.Current is captured when the page is constructed, so the
            // button updates run on the context that built the page.
            this.WhenAnyValue(x => x.ViewModel.SelectedItemsCount).ObserveOn(SynchronizationContext.Current).Subscribe(x =>
            {
                // For example, a count of 0 shows "Tap to select items" with the Disabled style,
                // and a count of 3 shows "Continue" with the Primary style.
                ProceedButton.Text = x == 0 ? "Tap to select items" : "Continue";
                ProceedButton.SetStyle(x == 0 ? SelrefenButtonStyle.Disabled : SelrefenButtonStyle.Primary);
            }).DisposeWith(Disposables);

            // Null and empty lists are filtered out, so the panel stays offset while loading and
            // when the store has no medications, and only the empty-view label is shown.
            this.WhenAnyValue(x => x.ViewModel.Medications).WhereNotNull().Where(x => x.Any()).ObserveOn(SynchronizationContext.Current).Subscribe(x =>
            {
                // Slides the panel from its initial 200-unit offset up to its natural position,
                // using a cubic ease-out.
                ProceedPanel.TranslateTo(0, 0, easing: Easing.CubicOut);

            }).DisposeWith(Disposables);
        }
    }
}
