/*
 * Builds the checkout confirmation screen: a grouped, scrolling list of order items with an
 * options view as its header, and an order-totals summary pinned at the bottom whose Continue
 * button runs the view model's continue command. The constructor sets up the header close button,
 * then calls SetContent and then SetBindings. That order matters, because the subscriptions call
 * into the options view and summary view that SetContent assigns. Each subscription observes on
 * the synchronization context current at construction before it updates any view.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Order.Cart;
using BraraRen.Mobile.Core.Screens.Order.Views;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
    public class CheckoutConfirmationPage : CheckoutSequencePage<CheckoutConfirmationViewModel>
    {
        /// <summary>
        /// Assigned inside SetContent through Assign. It stays null until then, so the bindings
        /// that restyle its action button must be set up afterwards.
        /// </summary>
        private OrderTotalsView SummaryView;
        private View SummaryViewExpandedBackground;
        /// <summary>
        /// Called once in SetContent with this page's view model; the view it returns becomes the
        /// list header and is kept in CheckoutConfirmationOptionsView.
        /// </summary>
        private readonly Func<CheckoutConfirmationViewModel, CheckoutConfirmationOptionsView> _optionsViewFactory;
        private CheckoutConfirmationOptionsView CheckoutConfirmationOptionsView;

        public override CheckoutStage Stage => CheckoutStage.Confirmation;

        public CheckoutConfirmationPage(CheckoutConfirmationViewModel viewModel, IStyles styles, Func<CheckoutConfirmationViewModel, CheckoutConfirmationOptionsView> optionsViewFactory) : base(viewModel, styles)
        {
            _optionsViewFactory = optionsViewFactory;
            TopHeaderBackButtonView.SetGlyph("close");
            // The header button shows a close glyph and runs the view model's PopCommand, leaving
            // the sequence instead of stepping back.
            TopHeaderBackButtonView.Command = ViewModel.PopCommand;

            SetContent();
            SetBindings();
        }

        private void SetBindings()
        {
            // Fires whenever either pharmacist-only flag changes, passing both values as a tuple
            // (Item1, Item2) so the options view always sees the pair together. Like most
            // subscriptions here, it is added to Disposables.
            ViewModel
                .WhenAnyValue(x => x.Order.OrderContainsPharmacistOnlyMedicines, x => x.Order.AgreeToPharmacistOnlyMedicinesRequirement)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x => CheckoutConfirmationOptionsView.TogglePharmacistOnlyMedicines(x.Item1, x.Item2))
                .DisposeWith(Disposables);

            // The generic-brand option gets two values: whether the toggle is shown, and the
            // order's current preference.
            ViewModel
                .WhenAnyValue(x => x.ShouldShowGenericPreferenceToggle, x => x.Order.GenericBrandPreferred)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x => CheckoutConfirmationOptionsView.SetGenericBrandOption(x.Item1, x.Item2))
                .DisposeWith(Disposables);

            ViewModel
                .WhenAnyValue(x => x.ShouldShowPhotoScriptCollectionReminder)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x => CheckoutConfirmationOptionsView.SetShowPhysicalScriptReminderView(x))
                .DisposeWith(Disposables);

            ViewModel
                .WhenAnyValue(x => x.ShouldShowPaperScriptFromMySLCollectionReminder)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x => CheckoutConfirmationOptionsView.SetShowPaperScriptFromMySLReminderView(x))
                .DisposeWith(Disposables);

            // The order notes and the call-to-discuss flag together decide what the options view
            // shows for notes.
            ViewModel
                .WhenAnyValue(x => x.Order.Notes, x => x.Order.CallToDiscussOrder)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x => CheckoutConfirmationOptionsView.SetNoteDisplay(x.Item1, x.Item2));

            // Observed through the page's ViewModel property rather than on the view model
            // directly. A true CanContinue gives the Continue button the Primary style and false
            // gives it Disabled. Only the style changes here; the command is the one assigned in
            // SetContent.
            this
                .WhenAnyValue(x => x.ViewModel.CanContinue)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x => SummaryView.ActionButton.SetStyle(x ? Scene.Models.SelrefenButtonStyle.Primary : Scene.Models.SelrefenButtonStyle.Disabled))
                .DisposeWith(Disposables);
        }

        private void SetContent()
        {
            // The star row holds the list and the auto row sizes to the summary. The list spans
            // both rows, so the summary overlays its bottom edge, and the 80-high footer leaves
            // trailing space below the last item.
            Content = new Grid()
            {
                RowSpacing = 0,
                RowDefinitions = Rows.Define(
                    (CheckoutUpsellGridRow.Content, GridLength.Star),
                    (CheckoutUpsellGridRow.Summary, GridLength.Auto)
                    ),
                Children =
                {
                    new CollectionView
                    {
                        // Each group header shows the second element of the group key only when
                        // the group has exposed items. For an empty or null group the label gets
                        // null text. The expanded background spans both rows and is assigned
                        // before the OrderTotalsView is built, because the collection initializer
                        // runs in order and the summary needs that background passed in.
                        BackgroundColor = Styles.AppColours.BackgroundColour,
                        Header = _optionsViewFactory(ViewModel)
                            .Assign(out CheckoutConfirmationOptionsView),
                        IsGrouped = true,
                        ItemTemplate = new CartOrderItemDataTemplateSelector(false, false),
                        Footer = new BoxView().Height(80),
                        ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView,
                        ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                        {
                            ItemSpacing = 1
                        },
                        GroupHeaderTemplate = new DataTemplate(() =>
                            new Label()
                            {
                                TextColor = Styles.AppColours.GreyBlue,
                                FontFamily = "Semibold"
                            }
                            .FontSize(16)
                            .Paddings(20, 10, 20, 0)
                            .Margins(0, 8, 0, 0)
                            .Bind<Label, ObservableGroupedCollection<(CanonicalOrderItemKind, string), OrderItemViewModel, string>, string>(convert: x => x?.ExposedItems?.Any() == true
                                ? x.Key.Item2
                                : null)
                        )
                    }
                    .FillExpand()
                    .Bind(ItemsView.ItemsSourceProperty, nameof(ViewModel.GroupedOrderItems))
                    .Row(CheckoutUpsellGridRow.Content, CheckoutUpsellGridRow.Summary),

                    OrderTotalsView.GetExpandedBackgroundView()
                        .RowSpan(2)
                        .Assign(out SummaryViewExpandedBackground),

                    new OrderTotalsView(false, SummaryViewExpandedBackground!, false)
                    {
                        BindingContext = ViewModel,
                        ActionButton =
                        {
                            Text = "Continue",
                            Command = ViewModel.ContinueCommand
                        }
                    }
                        .Bottom()

                        .Row(CheckoutUpsellGridRow.Summary)
                        .Assign(out SummaryView),
                }
            };
        }
    }
}
