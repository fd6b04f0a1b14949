/*
 * Shows a customer's health program summaries as a list of cards in a two-row grid. A mode
 * selector sits in row 0, and row 1 holds a pull-to-refresh list bound to the view model's
 * CurrentData. The list's empty text follows the view model's Mode. The constructor builds the
 * content before it subscribes to FetchCommand.IsExecuting, because that subscription writes to
 * the RefreshView field that GetContent assigns. Each time the page appears, the selector is
 * re-synced to the current Mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Controls.ModeSelector;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.HealthProgram.Home.Views;
using BraraRen.Mobile.Core.Style;
using Nito.AsyncEx;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;

using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.Home
{
    public class HealthProgramsHomePage :
        SelrefenDetailPage<HealthProgramsHomeViewModel>,
        IScreenStateView<global::BraraRen.DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramSummaryResponse>
    {
        public HealthProgramsHomePage(HealthProgramsHomeViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            // The manager is given this page as its view, and it takes loading, main and error
            // content from the explicit interface members below.
            ScreenStateManager = new ScreenStateManager<global::BraraRen.DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramSummaryResponse>(this, viewModel, Disposables);
            SetHeaderStyle(SelrefenDetailPageHeaderStyle.More, "Health Programs");

            // GetContent fills the RefreshView, CollectionView, ErrorLabel and _modeSelectorView
            // fields through Assign, so it has to run before the subscription below and before
            // OnAppearing.
            Content = GetContent();
            
            // The first two IsExecuting values are skipped. By the delay selector, true passes
            // with no delay and false waits a third of a second, so a refresh that ends and
            // restarts quickly should not make the spinner flicker.
            this.WhenAnyObservable(x => x.ViewModel.FetchCommand.IsExecuting).Skip(2).ThrottleToUI(x => x ? TimeSpan.Zero : TimeSpan.FromSeconds(0.33)).Subscribe(x => RefreshView.IsRefreshing = x);
        }

        private View GetContent()
        {
            
            Grid g;
            
            // Both rows size to their content. The error label goes into row 1, and the refresh
            // view added later shares that cell and is drawn on top of it.
            var res = g = new Grid()
            {
                RowDefinitions = Rows.Define(Auto, Auto)
            }.Invoke(x => x.Children.Add(FormHelpers.ErrorLabel("retrieve your Health Programs summary").Assign(out ErrorLabel).Row(1)));

            res.Children.Add(new RefreshView()
            {
                Command = new Command(() => ViewModel.FetchCommand.Execute().Subscribe()),
            }
                .Assign(out RefreshView)
                .Row(1).Invoke(b =>
                {
                    // ItemsSource is bound to CurrentData, which the view model replaces with a
                    // new list on each change. The empty view's fixed text is replaced by the Mode
                    // binding, and any mode outside the three known values gives an empty string.
                    b.Content = new CollectionView()
                        {
                            ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                            {
                                ItemSpacing = 5
                            },
                            ItemTemplate = new DataTemplate(() =>
                            {
                                // Each item becomes a padded card whose touch effect runs
                                // SummaryItemTappedCommand.
                                return new ContentView()
                                {
                                    Content = new HealthProgramSummaryItemCard(Styles)
                                        .WithNativeTouchEffect(ViewModel.SummaryItemTappedCommand)
                                }.Padding(20, 5);
                            }),
                            EmptyView = new ContentView()
                            {
                                Content = new Label()
                                {
                                    Text =
                                        "You currently don’t have any active medications.",
                                    FontSize = 14
                                }.Bind<Label, HealthProgramHomeMode, string>(nameof(ViewModel.Mode), convert: x => x switch
                                {
                                    HealthProgramHomeMode.Active => "You currently don’t have any active programs.\r\n\r\n",
                                    HealthProgramHomeMode.History => "You currently don’t have any past programs or invitations.\r\n\r\n",
                                    HealthProgramHomeMode.Invitations => "You currently don’t have any active invitations.\r\n\r\n",
                                    _ => ""
                                })
                            }.Padding(20, 5)
                        }.Bind(ItemsView.ItemsSourceProperty, nameof(ViewModel.CurrentData))
                        .Assign(out CollectionView)
                        ;
                }));
            
            // The selector sits in row 0 and binds its tab titles by the names of the view model's
            // title properties. Its two callbacks do nothing.
            res.Children.Add(new ModeSelectorView<HealthProgramHomeMode, HealthProgramsHomeViewModel>(ViewModel, m => CollectionView, new Dictionary<HealthProgramHomeMode, string>()
            {
                {HealthProgramHomeMode.Invitations, nameof(ViewModel.InvitationsTitle)},
                {HealthProgramHomeMode.Active, nameof(ViewModel.ActiveTitle)},
                {HealthProgramHomeMode.History, nameof(ViewModel.HistoryTitle)},
            }, m => {}, m => { }, true).Assign(out _modeSelectorView).Row(0));
            Content = g;
            return g;
        }
        
        /// <summary>
        /// MainContent and ErrorContent return a new empty BoxView on every access, since the real
        /// content is the grid assigned to Content.
        /// </summary>
        View IScreenStateView<global::BraraRen.DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramSummaryResponse>.MainContent => new BoxView();

        public ScreenStateManager<global::BraraRen.DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramSummaryResponse> ScreenStateManager { get; set; }
        View IScreenStateView<global::BraraRen.DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramSummaryResponse>.ErrorContent => new BoxView();


        /// <summary>
        /// The loading state reuses the base page's BusyIndicator.
        /// </summary>
        ActivityIndicator IScreenStateView<global::BraraRen.DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramSummaryResponse>.LoadingContent =>
            BusyIndicator;

        /// <summary>
        /// These fields are filled by Assign calls in GetContent and stay null until it runs.
        /// </summary>
        public Label ErrorLabel;
        private RefreshView RefreshView;
        public CollectionView CollectionView;
        private ModeSelectorView<HealthProgramHomeMode, HealthProgramsHomeViewModel> _modeSelectorView;
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            // Mode may have been set by InitializeAsync or by a later change in the view model, so
            // the selector is re-synced on every appearance.
            _modeSelectorView.EnsureSelected(ViewModel.Mode);

        }
    }
}
