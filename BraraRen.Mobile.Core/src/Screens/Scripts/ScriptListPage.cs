/*
 * Shows medication groups in three modes (Active, Archived, NDSS), with a tab-like label selector,
 * two grouped list views that share the same grid rows, and an empty-state refresh view that fills
 * the same space. The constructor builds the layout and then wires reactive subscriptions on the
 * view model: the refresh command's running state drives every spinner, a delayed combination of
 * scripts, mode and groups decides which of the three surfaces is visible, and the dependants
 * footer follows the mode. Tapping a mode label runs an animated transition that recolours the
 * labels and fades the lists before setting ListMode. OnAppearing awaits the cache and fetch calls
 * in that order, then recomputes visibility. All subscriptions are tied to ViewModel.Disposables.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using CustomerApi.Shared.DTO.Prescriptions;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Dashboard;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using BraraRen.Mobile.Core.Screens.Scripts.Ndss;
using BraraRen.Mobile.Core.Screens.Scripts.Views;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Sentry;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Scripts
{
    public class ScriptListPage : SelrefenPrimaryPage<ScriptListViewModel>
    {
        /// <summary>
        /// These view references are filled by Assign calls inside the constructor's object tree,
        /// so they can be used only after Content has been built; the subscriptions and
        /// UpdateListVisibility depend on that.
        /// </summary>
        private ListView ItemsCollectionView;
        private ListView NdssItemsCollectionView;
        private RefreshView Refresher;
        /// <summary>
        /// Holds the RefreshView built in the constructor, which is why the refresh subscription
        /// casts it back to RefreshView to reset its spinner.
        /// </summary>
        private ContentView EmptyCollectionView;
        private BindableStackLayout DependantsFooterView;
        /// <summary>
        /// Kept so the NDSS-hidden subscription can pass the Active label to ChangeSelectionOnTap
        /// without searching the selector.
        /// </summary>
        private Label ActiveTabItem;

        protected override bool ExpectedPresentationIsTabbedHint => true;
        protected override bool PreventStatusBarColourOnFirstOnAppearing => true;

        public ScriptListPage(ScriptListViewModel viewModel, Style.IStyles styles) : base(viewModel, styles, true)
        {
            Title = "myMeds";
            IconImageSource = TabIcon.Create("\U0000f484");
            
            PageNameLabel.Column(0, 3);
            ShouldRemoveBottomPadding = false;

            // Four rows: row 0 holds the mode selector with the help and sort buttons laid over
            // its right end, rows 1 to 3 are shared by both lists and the empty view, and row 3
            // also holds the floating Add scripts button on top of them.
            Content = new Grid
            {
                RowSpacing = 0,
                RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Star, GridLength.Auto, GridLength.Auto),
                BackgroundColor = Color.White,
                Children =
                {
                    ScriptListModeSelector().Bottom().Row(0),
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,

                        Children =
                        {
                            new Button
                            {
                                // Both buttons are hidden in NDSS mode through an opacity binding
                                // rather than IsVisible, so the selector row keeps the same layout
                                // in every mode.
                                TextColor = NewColours.Slate,
                                BackgroundColor = NewColours.Slate.MultiplyAlpha(0.1),
                                Text = "question-circle",
                                Command = ViewModel.ShowHelpCommand,
                                CornerRadius = 14,
                                Padding = 0
                            }.Bind(VisualElement.OpacityProperty,
                                nameof(ViewModel.ListMode),
                                convert: (ScriptListMode x) => x == ScriptListMode.Ndss ? 0 : 1)
                                .Size(28, 28)
                                .Font("fa6-regular", 12),
                            new Button
                            {
                                TextColor = NewColours.Slate,
                                BackgroundColor = NewColours.Slate.MultiplyAlpha(0.1),
                                Text = "arrow-up-arrow-down",
                                Command = ViewModel.ChangeSortCommand,
                                CornerRadius = 14,
                                Padding = 0
                            }.Bind(VisualElement.OpacityProperty,
                                nameof(ViewModel.ListMode),
                                convert: (ScriptListMode x) => x == ScriptListMode.Ndss ? 0 : 1)
                                .Size(28, 28)
                                .Font("fa6-regular", 12)
                        }
                    }.End().CenterVertical().Margins(left: 0, top: 6, right: 16, bottom: 6),
                    new ListView
                    {
                        SeparatorVisibility = SeparatorVisibility.None,
                        BackgroundColor = Styles.AppColours.BackgroundColour,
                        IsGroupingEnabled = true,
                        GroupHeaderTemplate = new ScriptListHeaderDataTemplateSelector(viewModel,
                            new(string.Empty,
                                static x => x.Name,
                                null)),
                        SelectionMode = ListViewSelectionMode.None,
                        HasUnevenRows = true,
                        IsPullToRefreshEnabled = true,
                        Footer = new BindableStackLayout()
                        {
                            Spacing = 0,
                            ItemsTemplate = new DataTemplate(() => new ScriptListEmptyDependentGroupView(viewModel))
                        }.Assign(out DependantsFooterView),
                        RefreshCommand = new Command(() => ViewModel.RefreshIfNotAlreadyRefreshingCommand.Execute().Subscribe()),
                        ItemTemplate = new DataTemplate(() =>
                        {
                            // Each group cell's add button binds its tap to
                            // ScriptGroupAddButtonTappedCommand by name, using the page's
                            // BindingContext as the source; the cell's own tap opens group
                            // details.
                            var cell = new ScriptGroupCell(true).WithButton(b => b.BindTapGesture(nameof(ScriptListViewModel.ScriptGroupAddButtonTappedCommand), BindingContext, "."));
                            // Android uses a touch effect for the whole-cell tap, and other
                            // platforms use a bound tap gesture; outside Android the cell is also
                            // wrapped in a ContentView before it goes into the ViewCell.
                            var cell2 = IsAndroid ? cell.WithTouchEffectOnAndroid(ViewModel.ShowScriptGroupDetailsCommand) : cell.BindTapGesture(nameof(ViewModel.ShowScriptGroupDetailsCommand), ViewModel);
                            var viewCell = new ViewCell { View = IsAndroid ? cell2 : new ContentView { Content = cell2 } };
                            return viewCell;
                        })
                    }
                        .Row(1, 3)
                        .Bind(ItemsView<Cell>.ItemsSourceProperty, nameof(ViewModel.GroupedMeds))
                        .Assign(out ItemsCollectionView)
                        .Do(x =>
                        {
                            // Turns off iOS row insert and delete animations for this list.
                            Xamarin.Forms.PlatformConfiguration.iOSSpecific.ListView.SetRowAnimationsEnabled(x.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
                        }),
                    new ListView
                    {
                        IsVisible = false,
                        BackgroundColor = Styles.AppColours.BackgroundColour,
                        SeparatorVisibility = SeparatorVisibility.None,
                        IsGroupingEnabled = true,
                        GroupHeaderTemplate = new NdssListHeaderDataTemplateSelector(
                            new NdssListHeaderConfiguration("My NDSS items",
                                x => $"{x.GivenName}'s NDSS items",
                                new ScriptListHeaderActionConfiguration("plus", ViewModel.AddNdssProductCommand)
                            )),
                        SelectionMode = ListViewSelectionMode.None,
                        HasUnevenRows = true,
                        IsPullToRefreshEnabled = true,
                        RefreshCommand = ViewModel.RefreshIfNotAlreadyRefreshingCommand,
                        ItemTemplate = new NdssCellDataTemplateSelector(viewModel)
                    }.Row(1, 3).Bind(ListView.ItemsSourceProperty, nameof(ViewModel.GroupedNdssProducts)).Assign(out NdssItemsCollectionView),
                    new RefreshView()
                    {
                        RefreshColor = Styles.AppColours.Accent,
                        Command = ViewModel.RefreshIfNotAlreadyRefreshingCommand,
                        Content = new ScrollView()
                        {
                            Content = new Label
                            {
                                Text = "You currently don’t have any active medications.", FontSize = 14
                            }.Bind(Label.TextProperty, nameof(ViewModel.ListMode), convert: (ScriptListMode x) =>
                            {
                                // The binding replaces the initial Text, so the message follows
                                // ListMode; a mode outside the three cases shows an empty label.
                                return x switch
                                {
                                    ScriptListMode.Active => "You currently don’t have any active medications.\r\n\r\nIf you have paper scripts, you can order them using the Add scripts button or from myOrder.",
                                    ScriptListMode.Archived => "Items archived from your active medications list will appear here.",
                                    ScriptListMode.Ndss => "NDSS items will appear here when you add them to myMeds.",
                                    _ => string.Empty
                                };
                            })
                        }.Padding(34, 10)
                    }
                    .Row(1, 3).Assign(out EmptyCollectionView),
                    new ContentView
                    {
                        InputTransparent = true,
                        CascadeInputTransparent = false,
                        BackgroundColor = Color.Transparent,
                        Content = new Button
                        {
                            ImageSource = new FontImageSource()
                            {
                                FontFamily = "fa6-solid",
                                Size = 16,
                                Glyph = "plus",
                                Color = Color.White
                            },
                            InputTransparent = false,
                            Text = "Add scripts",
                            Command = ViewModel.WantToCommand,
                            Padding = new Thickness(20, 4),
                            FontSize = 16
                        }.SetStyle(SelrefenButtonStyle.Primary).InShadow(out var btn).Height(40)
                            .Margins(left: 20, top: 10, right: 20, bottom: 20).Center()
                    }.Row(3)
                }
            }.FillExpand();
            
            // The refresh command's IsExecuting drives both list spinners in both directions, but
            // it only clears the RefreshView spinner, because that view turns its own spinner on
            // when it is pulled.
            this.WhenAnyObservable(x => x.ViewModel.RefreshIfNotAlreadyRefreshingCommand.IsExecuting)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x =>
                {
                    ItemsCollectionView.IsRefreshing = x;
                    NdssItemsCollectionView.IsRefreshing = x;
                    // Clearing IsRefreshing on the RefreshView after execution ends stops its
                    // spinner from staying on once the command has finished.
                    if (!x)
                        ((RefreshView)EmptyCollectionView).IsRefreshing = false;
                })
                .DisposeWith(ViewModel.Disposables);
            
            // Any change to scripts, mode or either grouping is delayed by 100 ms and then reduced
            // to (mode, anyMeds, anyNdss). DistinctUntilChanged drops repeats, and ObserveOn
            // returns to the UI context because Delay emits on a timer. For example, in Active
            // mode with only empty groups but one collapsed customer id, anyMeds is true, so the
            // meds list stays shown.
            this.WhenAnyValue(x => x.ViewModel.Scripts, x => x.ViewModel.ListMode, x => x.ViewModel.GroupedMeds, x => x.ViewModel.GroupedNdssProducts)
                .Delay(TimeSpan.FromMilliseconds(100))
                .Select(x => (x.Item2, x.Item3.Any(g => g.Any()) || ViewModel.CollapsedCustomerIds.Any(), x.Item4.Any(g => g.Any())))
                .DistinctUntilChanged()
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x =>
                {
                    // Item1 is the mode, Item2 is whether there are meds or collapsed customers,
                    // and Item3 is whether there are NDSS items.
                    UpdateListVisibility(x.Item1, x.Item2, x.Item3);
                })
                .DisposeWith(ViewModel.Disposables);

            // If the NDSS tab is hidden while it is selected, switch back to the Active tab
            this.ViewModel.WhenAnyValue(x => x.ShowNdssTab, x => x.ListMode).Where(x => !x.Item1 && x.Item2 == ScriptListMode.Ndss).Select(x => x.Item1)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(_ => ChangeSelectionOnTap(ActiveTabItem, ScriptListMode.Active))
                .DisposeWith(ViewModel.Disposables);

            
            // The footer lists dependants whose groups are empty; replacing ItemsSource rebuilds
            // one ScriptListEmptyDependentGroupView per item.
            this.WhenAnyValue(x => x.ViewModel.EmptyDependants)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x => DependantsFooterView.ItemsSource = x)
                .DisposeWith(ViewModel.Disposables);

            // The dependants footer is shown only in Active mode, so Archived never shows it even
            // though both modes use the same list.
            this.WhenAnyValue(x => x.ViewModel.ListMode)
                .ObserveOn(SynchronizationContext.Current)
                .Select(x => x == ScriptListMode.Active)
                .Subscribe(x => DependantsFooterView.IsVisible = x)
                .DisposeWith(ViewModel.Disposables);
        }

        /// <summary>
        /// At most one list is shown. For example, in Archived mode with anyMeds false, both lists
        /// are hidden, so the empty view is shown with the Archived message.
        /// </summary>
        private void UpdateListVisibility(ScriptListMode mode, bool anyMeds, bool anyNdssItems)
        {
            ItemsCollectionView.IsVisible = (mode == ScriptListMode.Active || mode == ScriptListMode.Archived) && anyMeds;
            NdssItemsCollectionView.IsVisible = mode == ScriptListMode.Ndss && anyNdssItems;
            
            // Show when everything else is hidden
            EmptyCollectionView.IsVisible = !ItemsCollectionView.IsVisible && !NdssItemsCollectionView.IsVisible;
        }

        /// <summary>
        /// async void, so awaited failures are not returned to any caller. The cache load runs
        /// before the fetch, and visibility is then set at once instead of waiting for the delayed
        /// subscription.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            
            ViewModel.UpdateTokens();
            await ViewModel.DoGetFromCache();
            await ViewModel.DoFetch();
            UpdateListVisibility(ViewModel.ListMode,
                ViewModel.GroupedMeds.Any(g => g.Any() || ViewModel.CollapsedCustomerIds.Any()),
                ViewModel.GroupedNdssProducts.Any(g => g.Any()));
        }

        /// <summary>
        /// Returns at once when the tapped mode is already current, so repeated taps do nothing.
        /// </summary>
        private async void ChangeSelectionOnTap(Label selected, ScriptListMode mode)
        {
            if (ViewModel.ListMode == mode)
                return;
            
            // Collects every Label in the selector, including the NDSS label while it is hidden,
            // from the tapped label's parent StackLayout.
            var options = ((StackLayout)selected.Parent).Children.OfType<Label>().ToList();
            // Despite the variable names, this sequence animates the labels that were not tapped,
            // and the next one animates the tapped label. Both are lazy LINQ queries, so the
            // TextDecorations changes and animations start only when Task.WhenAny or Task.WhenAll
            // enumerates them.
            var selectChanges = options.Where(x => x != selected)
                .Select(label =>
                {
                    // Inside this query the label is never the selected one, so the target colour
                    // is always GreyWeb and the decoration is always None.
                    var col = selected == label ? Styles.AppColours.Accent : Styles.AppColours.GreyWeb;
                    label.TextDecorations = selected == label ? TextDecorations.Underline : TextDecorations.None;
                    // Every animation starts from the tapped label's current TextColor, not from
                    // the animated label's own colour.
                    return label.ColorTo(selected.TextColor, col, c => label.TextColor = c, easing: Easing.CubicInOut);
                });
            var deselectChanges = options.Where(x => x == selected)
                .Select(label =>
                {
                    var col = selected == label ? Styles.AppColours.Accent : Styles.AppColours.GreyWeb;
                    label.TextDecorations = selected == label ? TextDecorations.Underline : TextDecorations.None;
                    return label.ColorTo(selected.TextColor, col, c => label.TextColor = c, easing: Easing.SinOut);
                });
            
            // Fade out and wait for the animations to complete
            await Task.WhenAny(
                selectChanges.Concat([ItemsCollectionView.FadeTo(0.025, length: 100), NdssItemsCollectionView.FadeTo(0.025, length: 100)]));
                
            // Update the selected tab and allow animations to complete
            await Task.WhenAll(
                deselectChanges);
            
            // Setting ListMode triggers the mode bindings and the delayed visibility subscription.
            ViewModel.ListMode = mode;
            await Task.Delay(TimeSpan.FromSeconds(0.05)); // Needs a short delay to allow list to update before fading back in
                
            // The fade-ins are not awaited, so the method returns while the lists are still fading
            // back to full opacity.
            ItemsCollectionView.FadeTo(1, easing: Easing.SinOut);
            NdssItemsCollectionView.FadeTo(1, easing: Easing.SinOut);
        }

        /// <summary>
        /// Builds one selector label whose starting colour and underline match what
        /// ChangeSelectionOnTap animates to for the chosen and unchosen states; both branches use
        /// the same font family.
        /// </summary>
        private Label ScriptListModeOption(string title, bool selected)
        {
            return new Label
            {
                Text = title,
                FontSize = 14,
                FontFamily = selected
                    ? "Semibold"
                    : "Semibold",
                TextColor = selected
                    ? Styles.AppColours.Accent
                    : Styles.AppColours.GreyWeb,
                TextDecorations = selected
                    ? TextDecorations.Underline
                    : TextDecorations.None,
            };
        }

        /// <summary>
        /// Builds the three mode labels, each with a tap command that passes its own label and mode
        /// to ChangeSelectionOnTap. Only Active starts styled as selected, and the NDSS label's
        /// visibility is bound to ShowNdssTab.
        /// </summary>
        private View ScriptListModeSelector()
        {
            return new StackLayout
            {
                Spacing = 16,
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    ScriptListModeOption("Active", true).Invoke(x => x.TapGesture(gr =>
                        {
                            // The label is captured through Invoke's argument, so the handler
                            // animates this exact instance, the same one stored in ActiveTabItem.
                            gr.Command = new Command(() => ChangeSelectionOnTap(x, ScriptListMode.Active));
                        }))
                        .Assign(out ActiveTabItem),
                    ScriptListModeOption("NDSS", false).Invoke(x => x.TapGesture(gr =>
                    {
                        gr.Command = new Command(() => ChangeSelectionOnTap(x, ScriptListMode.Ndss));
                    })).Bind(VisualElement.IsVisibleProperty, nameof(ViewModel.ShowNdssTab)),
                    ScriptListModeOption("Archived", false).Invoke(x => x.TapGesture(gr =>
                    {
                        gr.Command = new Command(() => ChangeSelectionOnTap(x, ScriptListMode.Archived));
                    })),
                }
            }.FillExpandHorizontal().Paddings(left: 20, top: 0, right: 20, bottom: 10);
        }
    }
}
