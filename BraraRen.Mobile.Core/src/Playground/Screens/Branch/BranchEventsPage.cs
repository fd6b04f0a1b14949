/*
 * Shows recorded Branch events as a scrollable list grouped by the view model's GroupedMeds
 * collection, with a "Clear all" button pinned below it. Each group header shows the group's Key,
 * and each row shows the event identifier, its timestamp and its Data. Data is reformatted as
 * indented JSON when it parses, or shown as raw text when it does not. The button runs the view
 * model's ClearAllCommand.
 */
using System;
using System.Text.Json;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.Branch;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Playground.Screens.Branch
{
    /// <summary>
    /// Detail page whose header, styles and view model wiring come from the SelrefenDetailPage
    /// base.
    /// </summary>
    public class BranchEventsPage : SelrefenDetailPage<BranchEventsViewModel>
    {
        public override Color InnerBackgroundColour => Color.White;

        public BranchEventsPage(BranchEventsViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            {
                SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, "Branch Data");

                // The first row takes all remaining height for the list, and the second row sizes
                // itself to fit the button, so the button stays visible below the list.
                Content = new Grid
                {
                    RowDefinitions = Rows.Define(
                        Star,
                        Auto
                    ),
                    Children =
                    {
                        new CollectionView
                        {
                            // Must stay true because ItemsSource is a collection of groups; with
                            // it off, the view would not use GroupHeaderTemplate or treat each
                            // group's items as rows.
                            IsGrouped = true,
                            ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
                            BackgroundColor = Styles.AppColours.BackgroundColour,
                            ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepScrollOffset,
                            ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                            {
                                ItemSpacing = 4
                            },
                            GroupHeaderTemplate = new DataTemplate(() => new Label().FontSize(14).Font("Semibold")
                                .Bind(Label.TextProperty, nameof(ObservableGroupedCollection<string, BranchEvent, string>.Key))),
                            ItemTemplate = new DataTemplate(() => new Label().FontSize(8).Font("Regular").BackgroundColor(Color.White)
                                .Bind(Label.TextProperty, ".",
                                    convert: (BranchEvent x) =>
                                    {
                                        // A null item renders as an empty row instead of failing
                                        // on member access.
                                        if (!(x is { }))
                                            return "";

                                        // Parses Data into a JsonElement and writes it back
                                        // indented with web defaults, so the stored JSON displays
                                        // readably; if Data is null or not valid JSON, Deserialize
                                        // throws and the catch shows the text unformatted.
                                        try
                                        {
                                            return $"{x.EventIdentifier} ({x.At})" + Environment.NewLine
                                                + JsonSerializer.Serialize(
                                                    JsonSerializer.Deserialize<JsonElement>(x.Data?.Replace("\\u002B", "")),
                                                    new JsonSerializerOptions(JsonSerializerDefaults.Web) { WriteIndented = true });
                                        }
                                        catch (Exception)
                                        {
                                            // Applies the same replacement as the formatted path,
                                            // so both branches show the same text apart from
                                            // indentation.
                                            return $"{x.EventIdentifier} ({x.At})" + Environment.NewLine + x.Data?.Replace("\\u002B", "");
                                        }
                                    }))
                        }
                            .Row(0)
                            .Bind(ItemsView.ItemsSourceProperty, nameof(ViewModel.GroupedMeds)),
                        new ContentView
                        {
                            BackgroundColor = Color.White,
                            Content = new Button
                                {Text = "Clear all", Command = ViewModel.ClearAllCommand }.SetStyle(SelrefenButtonStyle.Destructive).AsyncWrapped(false).Margins(20, 10, 20, 10)
                        }
                            .Row(1)
                    }
                }
                    .FillExpand();
            }

        }
    }
}
