/*
 * Shows the view model's grouped scripts on a page that swaps between a pull-to-refresh list and a
 * refreshable empty message, both placed in the same grid row. The constructor builds the view
 * tree before wiring bindings, because the subscriptions use the list and empty-view fields that
 * Build assigns. One subscription copies the refresh command's executing state onto the refresh
 * indicators. Another watches the script collections and shows whichever view fits. Each time the
 * page appears it fetches again and sets visibility once the fetch completes, and subscriptions
 * are disposed with the view model's Disposables.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Scripts.Views;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.ListView;
using Application = Xamarin.Forms.Application;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList;

public class ManageMyScriptListPage : SelrefenDetailPage<ManageMyScriptListViewModel>
{
    private ScrollView MainScrollView;
    private ListView ItemsCollectionView;
    private ContentView EmptyCollectionView;
    /// <summary>
    /// Fixed height of the coloured header bar shown above the list rows, passed to HeaderBar.
    /// </summary>
    private const int BarHeight = 24;

    protected override bool IncludeBottomPadding => false;

    protected override bool ExpectedPresentationIsTabbedHint => true;

    public ManageMyScriptListPage(ManageMyScriptListViewModel viewModel, IStyles styles) : base(viewModel, styles)
    {
        SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, "My Script List");
        
        Content = Build();
        
        SetBindings();
    }

    private void SetBindings()
    {
        // ObserveOn with the captured context applies the updates on the UI thread. The list's
        // indicator follows the command both on and off. The empty view's indicator is only ever
        // cleared here, since a RefreshView sets its own IsRefreshing when the user pulls it.
        this.WhenAnyObservable(x => x.ViewModel.RefreshIfNotAlreadyRefreshingCommand.IsExecuting)
            .ObserveOn(SynchronizationContext.Current)
            .Subscribe(x =>
            {
                ItemsCollectionView.IsRefreshing = x;
                if (!x)
                    ((RefreshView)EmptyCollectionView).IsRefreshing = false;
            })
            .DisposeWith(ViewModel.Disposables);
        
        // Changes are delayed 100 ms, then reduced to the GroupedMeds value plus whether it has
        // any items, and DistinctUntilChanged drops a repeat of the same pair. AnyMeds is read
        // from the view model when the delayed value arrives, not taken from the tuple.
        this.WhenAnyValue(
                x => x.ViewModel.Scripts,
                x => x.ViewModel.GroupedMeds)
                .Delay(TimeSpan.FromMilliseconds(100))
            .Select(x => 
                (
                    GroupedMeds: x.Item2,
                    AnyMeds: ViewModel.GroupedMeds.Any()))
            .DistinctUntilChanged()
            .ObserveOn(SynchronizationContext.Current)
            .Subscribe(x =>
            {
                UpdateListVisibility(x.AnyMeds);
            })
            .DisposeWith(ViewModel.Disposables);
    }

    private View Build()
    {
        // Both children sit in row 0, so they overlap and UpdateListVisibility keeps only one of
        // them visible.
        return new Grid
        {
            RowSpacing = 0,
            RowDefinitions = Rows.Define(
                Star, 
                Auto),
            Children =
            {
                new ListView
                {
                    // Pull-to-refresh calls Execute and then Subscribe, because a
                    // ReactiveCommand's execution does not start until it is subscribed to.
                    SeparatorVisibility = SeparatorVisibility.None,
                    BackgroundColor = Styles.AppColours.BackgroundColour,
                    Header = HeaderBar(Styles.AppColours.Primary, BarHeight),
                    SelectionMode = ListViewSelectionMode.None,
                    HasUnevenRows = true,
                    IsPullToRefreshEnabled = true,
                    RefreshCommand = new Command(() => ViewModel.RefreshIfNotAlreadyRefreshingCommand.Execute().Subscribe()),
                    ItemTemplate = new DataTemplate(() =>
                    {
                        // Each row is a ScriptGroupCell built with false, and tapping it runs
                        // ShowScriptGroupDetailsCommand.
                        var scriptGroupCell = new ScriptGroupCell(false);
                        // On Android the command is attached through a touch effect. Other
                        // platforms bind a tap gesture by the command's name and wrap the cell in
                        // an extra ContentView.
                        var commandCell = IsAndroid
                            ? scriptGroupCell.WithTouchEffectOnAndroid(ViewModel.ShowScriptGroupDetailsCommand)
                            : scriptGroupCell.BindTapGesture("ShowScriptGroupDetailsCommand", ViewModel);
                        
                        return new ViewCell
                        {
                            View = IsAndroid 
                                ? commandCell 
                                : new ContentView
                                {
                                    Content = commandCell
                                }
                        };
                    }),
                }
                .Bind(ItemsView<Cell>.ItemsSourceProperty, "GroupedMeds")
                .Row(0)
                .Assign(out ItemsCollectionView)
                .Do(x =>
                {
                    // Turns off iOS row animations for this list.
                    x.On<iOS>().SetRowAnimationsEnabled(false);
                }),
                
                new RefreshView
                {
                    RefreshColor = Styles.AppColours.Accent,
                    Command = ViewModel.RefreshIfNotAlreadyRefreshingCommand,
                    Content = new ScrollView
                    {
                        Content = new Label
                        {
                            Text = "You currently don’t have any active medications.",
                            FontSize = 14
                        }
                    }
                    .Padding(34, 10)
                }
                .Assign(out EmptyCollectionView)
                .Row(0),
            }
        };
    }

    /// <summary>
    /// Builds the bar above the list, showing the bound patient name in upper case with tail
    /// truncation. The bar is BarHeight tall and has 18 units of space below it.
    /// </summary>
    private StackLayout HeaderBar(Color color, int height)
    {
        return new StackLayout
        {
            Spacing = 0,
            Children =
            {
                new Grid
                {
                    BackgroundColor = color,
                    ColumnDefinitions = Columns.Define(
                        Star,
                        Auto,
                        Auto,
                        Auto,
                        Auto),
                    Children =
                    {
                        new Label
                        {
                            FontSize = 16,
                            FontFamily = "Semibold",
                            TextColor = Color.White,
                            VerticalTextAlignment = TextAlignment.Center,
                            LineBreakMode = LineBreakMode.TailTruncation
                        }
                        .Padding(24, Device.RuntimePlatform == Device.Android ? 0 : 4)
                        .FillExpand()
                        .Bind(Label.TextProperty, 
                            "CustomerSummaryItem.PatientName",
                            convert: (string x) => x.ToUpper())
                        .Column(0)
                    }
                }
                .Height(height)
                .Padding(-1, 10)
            }
        }
        .Padding(new Thickness(0, 0, 0, 18));
    }

    /// <summary>
    /// Exactly one of the two row-0 views is visible: true shows the list, and false shows the
    /// empty message.
    /// </summary>
    private void UpdateListVisibility(bool anyMeds)
    {
        ItemsCollectionView.IsVisible = anyMeds;
        EmptyCollectionView.IsVisible = !ItemsCollectionView.IsVisible;
    }
    
    /// <summary>
    /// Calls UpdateTokens before fetching, then sets visibility right after the await, alongside
    /// the delayed reactive update set up in SetBindings.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        
        ViewModel.UpdateTokens();
        await ViewModel.DoFetch();
        
        UpdateListVisibility(ViewModel.GroupedMeds.Any());
    }
}
