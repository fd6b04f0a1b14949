/*
 * Draws one NDSS product as a card, with the product name on the top row, a disclosure chevron at
 * the right and an add button on the bottom row. The button's look follows the view model's
 * OrderState. The loading indicator and the button share the same bottom-right cells, which span
 * the star column and the 0.55 star column. Callers configure the button through WithButton after
 * construction; the cell selector's product template uses it to attach the add-tapped command.
 */
using System;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Screens.Scripts.Views;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using ReactiveUI.XamForms;
using Sharpnado.MaterialFrame;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Scripts.Ndss;

public class NdssProductCell : ReactiveContentView<NdssProductViewModel>
{
    HighlightView Badge;
    Label RemindersDisclosureLabel;
    public ScriptCellAddButton OrderButton;
    ActivityIndicator LoadingIndicator;
    protected IAppColourSet AppColours => Styles.Instance.AppColours;

    /// <summary>
    /// Runs the action on the already-built OrderButton and returns this, so the call can be
    /// chained after the constructor in a markup expression.
    /// </summary>
    public NdssProductCell WithButton(Action<ScriptCellAddButton> buttonAction)
    {
        buttonAction(this.OrderButton);
        return this;
    }

    public NdssProductCell()
    {
        Content = new MaterialFrame
        {
            Padding = new Thickness(15, 10),
            CornerRadius = 6,
            Content = new Grid
            {
                RowSpacing = 5,
                RowDefinitions = Rows.Define(
                    GridLength.Auto,
                    GridLength.Auto,
                    GridLength.Auto
                ),
                ColumnDefinitions = Columns.Define(
                    GridLength.Auto,
                    GridLength.Star,
                    new GridLength(0.55, GridUnitType.Star)
                ),
                Children =
                {
                    new Label 
                    {
                        TranslationX = 2,
                        TranslationY = 4,
                        FontSize = 13,
                        FontFamily = "fa6-solid"
                    }.FormattedText(new []{
                        new Span { FontSize = 12, Text = "chevron-right", TextColor = AppColours.GreyWeb, FontFamily = "fa6-thin"}
                            .Bind(Span.TextProperty, ".", convert: (object x) => "chevron-right")
                    }).TextRight().Right()
                    .Row(0).Column(2)
                    .Assign(out RemindersDisclosureLabel),
                    
                    new Label { FontSize = 14, FontFamily = "Semibold" }
                        .Bind(Label.TextProperty, "Name")
                        .Top()
                        .Margins(0, 0, 20, 0)
                        .Row(0).Column(0, 3),
                    
                    new ActivityIndicator { IsRunning = true, IsVisible = false }
                        .Right()
                        .Margins(0, 0, 20, 0)
                        .Row(2).Column(1, 2)
                        .Assign(out LoadingIndicator),

                    new ScriptCellAddButton()
                        .Right().CenterVertical().Height(35).Width(100)
                        .Row(2).Column(1, 2)
                        .Assign(out OrderButton)
                }
            }
        };
        
        // Uses 24 horizontal by 6 vertical, the same 24 horizontal inset the list header gives its
        // title.
        this.Padding(24, 6);

        // Null OrderState values are dropped, so the button keeps its last state until a non-null
        // one arrives. Because the expression goes through ViewModel, replacing the view model
        // also pushes the new item's state to the button.
        this.WhenAnyValue(x => x.ViewModel.OrderState)
            .WhereNotNull()
            .Subscribe(x => OrderButton.SetState(x));
    }
}
