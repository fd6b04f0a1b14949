/*
 * Renders a card with the number of repeats left for the view model's script group, recoloured and
 * relabelled whenever the group changes. The constructor builds the layout before subscribing,
 * because the layout step assigns the label fields that the update step writes to. Each non-null
 * Script value is passed to UpdateTotalRepeats, which sets the count text, the singular or plural
 * unit, the accent or red colour, and whether the warning icon shows.
 */
using System;
using System.Reactive.Disposables;
using System.Runtime;
using CustomerApi.Shared.DTO.Prescriptions;
using BraraRen.DTO;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using BraraRen.Mobile.Core.Screens.Scripts.ScriptGroupDetail;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;


namespace BraraRen.Mobile.Core.Screens.Scripts.Views
{
    public class ScriptGroupTotalRepeatsFactCell : ReactiveContentView<ScriptGroupDetailViewModel>
    {
        /// <summary>
        /// Filled by the Assign calls in SetContent and null until that method runs.
        /// </summary>
        private Label CountLabel;
        private Label UnitsLabel;
        private Label DescriptionLabel;
        private Label WarningLabel;

        public ScriptGroupTotalRepeatsFactCell()
        {
            SetContent();
            SetBindings();
        }

        private void SetBindings()
        {
            // WhereNotNull drops emissions while Script is null, so UpdateTotalRepeats always
            // receives a group.
            this.WhenAnyValue(x => x.ViewModel.Script)
                .WhereNotNull()
                .Subscribe(UpdateTotalRepeats);
        }

        private void UpdateTotalRepeats(ScriptGroupViewModel scriptGroup)
        {
            // For example, 1 gives "1" and "rpt", 3 gives "3" and "rpts", and 0 gives "0" and
            // "rpts"; N0 adds group separators and no decimals for the current culture.
            var count = scriptGroup.ScriptGroup.TotalSuppliesRemaining;
            CountLabel.Text = count.ToString("N0");
            UnitsLabel.Text = count == 1 ? "rpt" : "rpts";
            // The description label is created hidden, so clearing it leaves nothing shown.
            DescriptionLabel.Text = "";

            // Only counts above one get the accent colour, so both 1 and 0 show in red.
            var colour = count > 1 ? Styles.Instance.AppColours.Accent : Styles.Instance.AppColours.SELREFENRed;
            // The icon shows only when the group has no repeats left, is not an archive group, and
            // its current script is electronic, supplied and still reports SuppliesRemaining above
            // zero; any other kind or state keeps it hidden.
            WarningLabel.IsVisible = count == 0 && scriptGroup.ScriptGroup is
            {
                IsArchiveGroup: false,
                Current:
                {
                    Kind: "electronic",
                    State: "supplied",
                    SuppliesRemaining: > 0
                }
            };
            CountLabel.TextColor = colour;
            UnitsLabel.TextColor = colour;
        }

        private void SetContent()
        {
            // Row 0 holds the bold title on the left and the icon-font warning glyph on the right;
            // row 1 holds the count and units side by side, with the units shifted up 5 units by
            // TranslationY; row 2 holds the description.
            Content = new Frame
            {
                Padding = 12,
                Content = new Grid
                {
                    RowSpacing = 0,
                    RowDefinitions = Rows.Define(Auto, Auto, Auto),
                    Children =
                    {
                        new Label { Text = "Available repeats" }
                            .Font(family: "Bold", size: 12)
                            .Left()
                            .Row(0),

                        new Label { Text = "exclamation-circle", TextColor = Styles.Instance.AppColours.SELREFENRed }
                            .Font(family: "fa6-solid", size: 12)
                            .Right()
                            .Row(0)
                            .Assign(out WarningLabel),

                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Spacing = 4,
                            Children =
                            {
                                new Label{VerticalTextAlignment = TextAlignment.End}
                                    .Font(family: "Bold", size: 28)
                                    .Left()
                                    .Bottom()
                                    .Row(1)
                                    .Assign(out CountLabel),

                                new Label
                                {
                                    VerticalTextAlignment = TextAlignment.End, TranslationY = -5
                                }
                                .Font(family: "Bold", size: 16)
                                .Left()
                                .Bottom()
                                .Assign(out UnitsLabel)
                            }
                        }.Row(1).Left(),

                        new Label{VerticalTextAlignment = TextAlignment.End, IsVisible = false}
                            .Font(family: "Regular", size: 12)
                            .Row(2)
                            .Assign(out DescriptionLabel)
                    }
                }.FillExpandHorizontal()
            }.FillExpandHorizontal();
        }
    }
}
