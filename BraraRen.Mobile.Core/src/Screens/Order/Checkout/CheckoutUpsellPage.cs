/*
 * Shows groups of suggested products to add to the order, switching between a spinner, an error
 * message and the suggestion list as the view model's state changes. The constructor builds the
 * layout before subscribing, so the views the bindings touch already exist. Each state change runs
 * through OnState, which fades the three overlapping views out and in. Each new suggestions list
 * rebuilds the list's children. A totals panel at the bottom hands the Continue action to the view
 * model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Order.Views;
using BraraRen.Mobile.Core.Screens.Product.Views;
using BraraRen.Mobile.Core.Screens.Product.SearchCarousel.Suggestions;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
    public class CheckoutUpsellPage : SelrefenDetailPage<CheckoutUpsellViewModel>
    {
        public ActivityIndicator ActivityIndicator;
        public StackLayout SuggestionsLayout;
        public Label ErrorLabel;
        private View SummaryViewExpandedBackground;
        /// <summary>
        /// Handed to each suggestion group view so it can create product result views.
        /// </summary>
        private Func<ProductSearchResultView> _resultViewFactory;

        public override Color InnerBackgroundColour => Color.White;

        protected override bool IncludeBottomPadding => false;

        public CheckoutUpsellPage(CheckoutUpsellViewModel viewModel, IStyles styles, Func<ProductSearchResultView> resultViewFactory) : base(viewModel, styles)
        {
            _resultViewFactory = resultViewFactory;
            SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, "Is there anything else you'd like to add to your order?");
            ((Label)TopHeaderContent).FontSize *= 0.8;
            TopHeaderBackButtonView.Command = ViewModel.PopCommand;
            // SetContent must run before SetBindings, because the subscriptions use
            // ActivityIndicator, ErrorLabel and SuggestionsLayout, which SetContent assigns.
            SetContent();
            SetBindings();
        }

        private void SetBindings()
        {
            // Each state change runs its fade sequence on the UI context; Concat starts each
            // transition only after the previous one has finished.
            ViewModel.WhenAnyValue(x => x.State).ObserveOn(SynchronizationContext.Current).SelectInTurn(OnState, SynchronizationContext.Current).Subscribe().DisposeWith(Disposables);
            // WhenAnyValue emits the current list on subscribe as well as on each change, and
            // every emission rebuilds the layout on the captured UI context.
            ViewModel.WhenAnyValue(x => x.Suggestions).ObserveOn(SynchronizationContext.Current).Subscribe(SetSuggestions);
        }

        private void SetSuggestions(List<ProductSuggestionGroupViewModel> suggestions)
        {
            // Clearing first makes each emission replace the previous groups instead of appending
            // to them; a null list leaves the layout empty, without the two notices.
            SuggestionsLayout.Children.Clear();

            if (suggestions == null)
            {
                return;
            }

            // Cards are sized to 40% of the page width, for example 160 on a 400-wide page; the
            // value is read once here, so a later resize does not change it.
            var width = Width / 2.5;
            foreach (var suggestion in suggestions)
            {
                // Empty groups get no view, but the notices below are still added even when every
                // group is empty.
                if (suggestion.Products.Any())
                {
                    // Each group starts transparent and its fade-in is started without being
                    // awaited, so all groups fade in together.
                    SuggestionsLayout.Children.Add(new ProductSuggestionGroupView(suggestion, width, _resultViewFactory) { Opacity = 0 }.Invoke(x => x.FadeTo(1)));                    
                }
            }
            // The two fixed notices are appended after the groups, so they stay at the end of the
            // scrolling list.
            SuggestionsLayout.Children.Add(new HighlightView
            {
                BorderColor = AppColors.Primary,
                BackgroundColor = Color.White,
                Text = "^Always read the label and follow the directions for use.",
                FontSize = 12
            }.Center().FillHorizontal().Margins(20, 20, 20, 0));

            SuggestionsLayout.Children.Add(new Frame
            {
                BackgroundColor = AppColors.BackgroundColour,
                Content = new Label
                {
                    TextColor = AppColors.GreyWeb,
                    Text = "Not all products available online are available in store. Savings calculated based on recommended retail price (RRP) provided by the supplier which may not necessarily be the previous in store or online price. Percentage savings calculated to the nearest 5% of actual savings. Due to our competitive pricing policy we may not have sold at RRP. Your Preferred Pharmacy reserves the right to not supply contrary to their professional and ethical obligations. "
                }.FontSize(12)
            }.Padding(20, 0));
        }

        /// <summary>
        /// Runs one transition. All views not chosen for the state fade out together, and only then
        /// does the chosen view fade in. With Error, the spinner and list fade out before the error
        /// label appears. A state matched by none of the checks below leaves all three views
        /// hidden. It returns Unit so it fits the SelectInTurn chain in SetBindings.
        /// </summary>
        public async Task<Unit> OnState(CheckoutUpsellState state)
        {
            var fadeOuts = new HashSet<View>();
            var fadeIns = new HashSet<View>();
            if (state == CheckoutUpsellState.Fetching || state == CheckoutUpsellState.Init)
            {
                fadeIns.Add(ActivityIndicator);
            }

            if (state == CheckoutUpsellState.Error)
            {
                fadeIns.Add(ErrorLabel);
            }

            if (state == CheckoutUpsellState.Success)
            {
                fadeIns.Add(SuggestionsLayout);
            }

            foreach (var view in new View[] {ActivityIndicator, ErrorLabel, SuggestionsLayout})
            {
                if (!fadeIns.Contains(view))
                {
                    fadeOuts.Add(view);
                }
            }

            await Task.WhenAll(fadeOuts.Select(x => x.FadeTo(0)));
            await Task.WhenAll(fadeIns.Select(x => x.FadeTo(1)));
            // Set only after both fades finish, so a spinner that is fading out keeps turning
            // until it is fully hidden.
            ActivityIndicator.IsRunning = fadeIns.Contains(ActivityIndicator);
            return Unit.Default;
        }

        private void SetContent()
        {
            // The suggestions take the remaining height and the totals panel its natural height.
            // The last row reserves the bottom safe-area inset as known when the page is built,
            // and a later change to that inset does not resize it.
            Content = new Grid
            {
                RowSpacing = 0,
                RowDefinitions = Rows.Define<CheckoutUpsellGridRow>((CheckoutUpsellGridRow.Content, Star), (CheckoutUpsellGridRow.Summary, Auto), (CheckoutUpsellGridRow.Padding, LastKnownSafeAreaInsets.Bottom)),
                Children =
                {
                    new Grid
                    {
                        // The error label, scroll view and spinner overlap in this one cell, so
                        // only the opacities set by OnState decide which one shows.
                        BackgroundColor = Styles.AppColours.BackgroundColour,
                        Children =
                        {
                            new Label
                            {
                                // Starts hidden, while the spinner starts visible and running,
                                // which matches what OnState shows for Init and Fetching.
                                Opacity = 0,
                                Text = "🥲\r\n\r\n Unable to load suggestions.\r\nPlease try again later.",
                                TextColor = Styles.AppColours.SELREFENRed,
                                FontSize = 14
                            }.Center().TextCenter().Margin(20).Assign(out ErrorLabel),
                            new ScrollView {Content = new StackLayout{Padding = new Thickness(0,20)}.FillExpand().Assign(out SuggestionsLayout)},
                            new ActivityIndicator {IsRunning = true}.Center().Assign(out ActivityIndicator),
                        }
                    }.FillExpand().Row(CheckoutUpsellGridRow.Content),
                    OrderTotalsView.GetExpandedBackgroundView().Assign(out SummaryViewExpandedBackground).RowSpan(3),
                    new OrderTotalsView(false, SummaryViewExpandedBackground, false)
                    {
                        BindingContext = ViewModel,
                        ActionButton =
                        {
                            Text = "Continue",
                            Command = ViewModel.ContinueCommand
                        }
                    }.Bottom().Row(CheckoutUpsellGridRow.Summary),
                    new BoxView {BackgroundColor = Color.White}.Height(LastKnownSafeAreaInsets.Bottom).Row(CheckoutUpsellGridRow.Padding)
                }
            };
        }
    }
}
