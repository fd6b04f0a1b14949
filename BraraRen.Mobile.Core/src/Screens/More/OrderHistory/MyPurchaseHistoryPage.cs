/*
 * Shows the customer's purchase history and moves between a loading spinner, an error message, the
 * purchase list and an empty-list message as the view model's State changes. The constructor
 * builds the view tree first and keeps references to the key views in fields. Only then does it
 * subscribe to State and Purchases, because WhenAnyValue emits the current value at once and the
 * state handler uses those fields. State changes run OnState one after another on the UI context.
 * Tapping a cell or pulling to refresh hands off to the view model's commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.More.OrderHistory.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.More.OrderHistory
{
    public class MyPurchaseHistoryPage : SelrefenDetailPage<MyPurchaseHistoryViewModel>
    {
        /// <summary>
        /// These are set through Assign while SetContent builds the tree, and OnState reads them,
        /// so they stay null until the content exists.
        /// </summary>
        public ActivityIndicator ActivityIndicator;
        public CollectionView PurchasesCollectionView;
        public Label ErrorLabel;
        private View NoPurchasesView;

        protected override bool ExpectedPresentationIsTabbedHint => true;

        public override Color InnerBackgroundColour => Color.White;

        public MyPurchaseHistoryPage(MyPurchaseHistoryViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            SetHeaderStyle(SelrefenDetailPageHeaderStyle.More, "Purchase History");
            
            SetContent();
            SetBindings();
        }

        private void SetBindings()
        {
            // Concat starts each state's fades only after the previous state's fades have finished.
            this
                .WhenAnyValue(x => x.ViewModel.State)
                .SelectInTurn(OnState, SynchronizationContext.Current)
                .Subscribe()
                .DisposeWith(Disposables);

            // Moves list updates onto the context captured at construction, so ItemsSource is set
            // there whichever thread raises the change.
            this
                .WhenAnyValue(x => x.ViewModel.Purchases)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x =>
                {
                    PurchasesCollectionView.ItemsSource = x;
                })
                .DisposeWith(Disposables);
        }
        
        /// <summary>
        /// Returns Unit so it can act as the selector for SelectInTurn. For example, Error gives
        /// fade-ins {ErrorLabel} and fade-outs {ActivityIndicator, NoPurchasesView}. Both fade-outs
        /// run together, then the error label fades in, and the spinner is stopped.
        /// </summary>
        public async Task<Unit> OnState(ScreenState state)
        {
            var fadeOuts = new HashSet<View>();
            var fadeIns = new HashSet<View>();

            // New is handled like Fetching, so the spinner shows before the first fetch has set a
            // state.
            if (state is ScreenState.Fetching or ScreenState.New)
            {
                fadeIns.Add(ActivityIndicator);
            }

            if (state == ScreenState.Error)
            {
                fadeIns.Add(ErrorLabel);
            }

            // Both the list and its empty view fade in. The CollectionView itself decides whether
            // the empty view appears, based on whether ItemsSource has items.
            if (state == ScreenState.Success)
            {
                fadeIns.Add(PurchasesCollectionView);
                fadeIns.Add(NoPurchasesView);
            }

            var potentialFadeOuts = new View[]
            {
                ActivityIndicator,
                ErrorLabel,
                NoPurchasesView
            };

            // Every candidate not chosen for fade-in is faded out, so each state ends with only
            // its own views visible.
            foreach (var item in potentialFadeOuts)
            {
                if (fadeIns.Contains(item))
                {
                    continue;
                }

                fadeOuts.Add(item);
            }

            // Fade-outs are awaited before any fade-in starts, so an outgoing view and an incoming
            // view are never both partly visible.
            await Task.WhenAll(fadeOuts.Select(x => x.FadeTo(0)));
            await Task.WhenAll(fadeIns.Select(x => x.FadeTo(1)));
            // Stops the spinner when it has been hidden and restarts it when it is among the views
            // shown.
            ActivityIndicator.IsRunning = fadeIns.Contains(ActivityIndicator);
            return Unit.Default;
        }

        void SetContent()
        {
            // The inner grid stacks its children in one cell, and later children draw on top: the
            // spinner sits over the list, and the list sits over the error label. Pulling the
            // RefreshView runs FetchCommand, which takes State through Fetching again.
            Content = new Grid
            {
                RowSpacing = 0,
                Children =
                {
                    new Grid
                    {
                        BackgroundColor = Styles.AppColours.BackgroundColour,
                        Children =
                        {
                            FormHelpers.ErrorLabel("retrieve your purchase history")
                                .Margin(20)
                                .Assign(out ErrorLabel),
                            new RefreshView
                            {
                                RefreshColor = Styles.AppColours.Accent,
                                Content = new CollectionView
                                {
                                    Header = new BoxView().Height(10),
                                    ItemTemplate = new DataTemplate(() =>
                                                    {
                                                        // Each cell sends a tap to PurchaseSelectedCommand
                                                        // with the cell's bound item, cast to
                                                        // CustomerPurchaseSummaryModel. The command's
                                                        // observable is converted to a task for the touch
                                                        // effect.
                                                        return new PurchaseHistoryCell()
                                                            .WithNativeTouchEffect(x =>
                                                            {
                                                                return ViewModel
                                                                    .PurchaseSelectedCommand
                                                                    .Execute((CustomerPurchaseSummaryModel) x.BindingContext)
                                                                    .Subscribe()
                                                                    .AsTask();
                                                            });
                                                    }),
                                    EmptyView = new ContentView
                                    {
                                        Opacity = 0,
                                        Content = new Label
                                        {
                                            Text = "No Purchases Yet.\r\n\r\nWhen you make a purchase online or receive a digital receipt in-store you can find it here.\r\n\r\n",
                                            FontSize = 16,
                                        }
                                    }
                                    .Padding(20, 20)
                                    .Assign(out NoPurchasesView),
                                }.Assign(out PurchasesCollectionView),
                                Command = ViewModel.FetchCommand
                            },
                            new ActivityIndicator
                            {
                                IsRunning = true
                            }
                            .Center()
                            .Assign(out ActivityIndicator)
                        }
                    }
                    .FillExpand()
                }
            };
        }
    }
}
