/*
 * Builds a tabbed medication list screen from four grid rows: an Active/History mode selector, a
 * pull-to-refresh grouped list bound to the view model's GroupedMeds, a one-pixel divider, and a
 * Quick Actions button. After the layout is built, the constructor subscribes to the view model so
 * that NeedsGrouping switches the group templates and the end of a refresh stops the spinner.
 * Tapping a mode label animates the labels, fades the list out, detaches and reattaches its
 * ItemsSource binding around the ListMode change, and fades the list back in.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Dashboard;
using BraraRen.Mobile.Core.Screens.Medication.Models;
using BraraRen.Mobile.Core.Screens.Medication.Views;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using static BraraRen.Mobile.Core.Screens.Medication.Models.MedicationListMode;

namespace BraraRen.Mobile.Core.Screens.Medication
{
    public class MedicationsListPage : SelrefenPrimaryPage< MedicationsListViewModel > 
    {
        /// <summary>
        /// Set through Assign while Content is built, then used by SetGrouping and
        /// ChangeSelectionOnTap, so neither may run before the constructor has built the layout.
        /// </summary>
        CollectionView ItemsCollectionView;
        /// <summary>
        /// Set through Assign in the constructor; only the refresh-finished subscription writes to
        /// it afterwards.
        /// </summary>
        RefreshView Refresher;

        protected override bool ExpectedPresentationIsTabbedHint => true;
        protected override bool PreventStatusBarColourOnFirstOnAppearing => true;

        /// <summary>
        /// The base constructor's third argument is passed as true; what it controls is decided by
        /// SelrefenPrimaryPage.
        /// </summary>
        public MedicationsListPage( MedicationsListViewModel viewModel, IStyles styles) : base(viewModel,styles,true)
        {
            Title = "myMeds";
            this.IconImageSource = TabIcon.Create( "\uF484" );
            ShouldRemoveBottomPadding = false;
            // Row 1 is Star, so the list takes all height left after the selector, divider and
            // button rows size to their content.
            Content = new Grid {
                RowSpacing = 0,
                RowDefinitions = Rows.Define(
                    ( Auto ),
                    ( Star ),
                    ( Auto ),
                    ( Auto )),
                Children = {
                    MedicationModeSelector()
                        .Row( 0 ),
                    new RefreshView {
                        RefreshColor = Styles.AppColours.Accent,
                        Command = ViewModel.RefreshIfNotAlreadyRefreshingCommand, 
                        Content = new CollectionView {                   
                            Header = new BoxView().Height(5),
                            IsGrouped = true,
                            ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
                            ItemTemplate = new DataTemplate( () => new MedicationCell()
                                                                    .BindTapGesture( nameof( MedicationsListViewModel.ShowMedicationDetailsCommand ), commandSource: ViewModel, parameterPath: "." )
                                                                    .WithButton(b => b
                                                                    .BindTapGesture( nameof( MedicationsListViewModel.AddButtonTappedCommand ), commandSource: BindingContext, parameterPath: "." ))
                            ),
                            ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepScrollOffset,
                            EmptyView = new Label { Text = "You currently don’t have any active medications.", FontSize = 14 }
                                .Padding( 34, 10 )
                                .Bind( nameof( MedicationsListViewModel.ListMode ), convert: (MedicationListMode x) => x switch {
                                    MedicationListMode.Active => "You currently don’t have any active medications.",
                                    MedicationListMode.History => "You currently don't have any medication history.",
                                    _ => ""  
                                } )
                        }
                        .Bind( CollectionView.ItemsSourceProperty, nameof( MedicationsListViewModel.GroupedMeds ) )
                        .Assign( out ItemsCollectionView ),
                    }
                    .Assign( out Refresher )
                    .Row( 1 ),
                    new BoxView()
                        .Height( 1 )
                        .Invoke( x => x.BackgroundColor = Color.FromHex( "#D7DAD7" ) )
                        .Row( 2 ),
                    new ContentView {
                        BackgroundColor = Color.White,
                        Content = new Button{
                            Text = "Quick Actions...",
                            Command = ViewModel.WantToCommand,
                        }.SetStyle( SelrefenButtonStyle.Secondary ).AsyncWrapped(true).Margins( 20, 10, 20, 10 ),
                    }.Row( 3 )
                }
              }.FillExpand();

            // WhenAnyValue emits the current value on subscription and again on every change, so
            // the group templates are set at once. It must come after Content is built because
            // SetGrouping dereferences ItemsCollectionView.
            this.WhenAnyValue( x => x.ViewModel.NeedsGrouping )
            .Subscribe( SetGrouping );

            // A pull sets the RefreshView refreshing; it is cleared when the refresh ends.
            this.WhenAnyObservable( x => x.ViewModel.RefreshIfNotAlreadyRefreshingCommand.IsExecuting )
            .Where( x => !x )
            .ObserveOn( System.Threading.SynchronizationContext.Current )
            .Subscribe( _ => Refresher.IsRefreshing = false );
        }

        /// <summary>
        /// Swaps the group templates on the existing list rather than rebuilding it.
        /// </summary>
        void SetGrouping(bool needs)
        {
            // When grouping is needed there is no footer. Otherwise each group gets a 40-unit
            // blank spacer below it.
            ItemsCollectionView.GroupFooterTemplate = needs ? null : new DataTemplate(() => (new BoxView().Height(40)) );
            // The header selector is assigned afresh on every call, whatever the value of needs.
            ItemsCollectionView.GroupHeaderTemplate = new MedicationsListHeaderDataTemplateSelector();
        } 

        /// <summary>
        /// Builds one mode label. Selection is shown by accent colour and underline, and anything
        /// else gets grey with no decoration.
        /// </summary>
        Label MedicationModeOption(string title, bool selected) { 
            return new Label { 
                Text = title,
                FontSize = 14, 
                FontFamily = selected ? "Semibold" : "Semibold",
                TextColor = selected ? Styles.AppColours.Accent : Styles.AppColours.GreyWeb,
                TextDecorations = selected ? TextDecorations.Underline : TextDecorations.None
            };
        }

        /// <summary>
        /// Active starts styled as selected. Each label's tap command captures the label itself and
        /// its mode, so ChangeSelectionOnTap knows which label was tapped.
        /// </summary>
        View MedicationModeSelector() {
            return new StackLayout { 
                Spacing = 16, 
                Orientation = StackOrientation.Horizontal, 
                BackgroundColor = Color.White,
                Children = {
                    MedicationModeOption( "Active", selected: true )
                    .Invoke(x => x.TapGesture(gr=> gr.Command = new Command(()=> ChangeSelectionOnTap( x, Active )))),
                    MedicationModeOption( "History", selected: false )
                    .Invoke(x => x.TapGesture(gr=> gr.Command = new Command(()=> ChangeSelectionOnTap( x, History )))),
                }
            }.FillExpandHorizontal().Paddings(34,0,34,10);
        }

        /// <summary>
        /// Runs from a tap command. Tapping the mode that is already current does nothing.
        /// </summary>
        async void ChangeSelectionOnTap( Label selected, MedicationListMode mode ) {

            if ( ViewModel.ListMode != mode ) {
                // Relies on the tapped label's parent being the StackLayout built by
                // MedicationModeSelector; the cast fails for any other parent.
                var labels = ((StackLayout)selected.Parent).Children.OfType<Label>().ToList();

                // toFadeOut holds every label except the tapped one, and toSelect holds just the
                // tapped one.
                var toFadeOut = labels.Where(x => x != selected);
                var toSelect = labels.Where(x => x == selected);

                // Continues as soon as the first of these tasks finishes: the grey colour
                // animations or the list fading to 0.025 opacity over 100 ms.
                await Task.WhenAny(toFadeOut.Select(label => {
                    var c = selected == label ? Styles.AppColours.Accent : Styles.AppColours.GreyWeb;

                    label.TextDecorations = selected == label ? TextDecorations.Underline : TextDecorations.None;

                    // Animates from the tapped label's current colour to c over 350 ms, writing
                    // each step to this label's TextColor.
                    return label.ColorTo(selected.TextColor, c, (c) => label.TextColor = c, 350);

                })
                .Concat(new Task<bool>[] { ItemsCollectionView.FadeTo(0.025, 100) })
                );

                // The tapped label's change to accent over 250 ms is not awaited, so it runs
                // alongside the list swap below.
                _ = Task.WhenAll(toSelect.Select(label =>  {
                    var c = selected == label ? Styles.AppColours.Accent : Styles.AppColours.GreyWeb;

                    label.TextDecorations = selected == label ? TextDecorations.Underline : TextDecorations.None;

                    return label.ColorTo(selected.TextColor, c, (c) => label.TextColor = c, 250);
                }));


                // With the binding removed and the source cleared, any GroupedMeds change caused
                // by setting ListMode does not reach the list until the rebind.
                ItemsCollectionView.RemoveBinding(CollectionView.ItemsSourceProperty);
                ItemsCollectionView.ItemsSource = null;

                ViewModel.ListMode = mode;
                // Scrolls the emptied list back to index 0 so the new mode starts at the top.
                ItemsCollectionView.ScrollTo(0, position: ScrollToPosition.MakeVisible, animate: true);
                // Rebinding picks up GroupedMeds as it stands after ListMode was changed.
                ItemsCollectionView.Bind( CollectionView.ItemsSourceProperty, nameof( MedicationsListViewModel.GroupedMeds ));
                // A 50 ms pause comes before the list fades back to full opacity over 250 ms. That
                // fade is not awaited.
                await Task.Delay(TimeSpan.FromSeconds(0.05));
                ItemsCollectionView.FadeTo(1.0, 250, Easing.SinOut);
            }

           
        }
    }
}
