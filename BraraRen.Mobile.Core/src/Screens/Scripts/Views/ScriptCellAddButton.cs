/*
 * Draws an accent-bordered button that shows one of three overlaid states for an order item: a
 * spinner, an "Add to order" label, or a localised label with a check badge. All three children
 * share the single cell of one grid and start fully transparent. SetState fades the chosen child
 * in and the other two out. A repeated status is ignored.
 */
using System.Linq;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Helper;
using BraraRen.Mobile.Core.Localisation;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Scripts.Views;

public class ScriptCellAddButton : Frame
{
    private ActivityIndicator? ActivityIndicator;
    private Label? InCartLabel;
    private StackLayout? NotInCartStackLayout;
    private Grid? MainGrid;

    protected System.Drawing.Color Accent => global::BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.Accent;
    
    /// <summary>
    /// Starts null, so the first call that carries a status value always runs the animations.
    /// </summary>
    private ItemInOrderStatus? _previousStatus;

    public ScriptCellAddButton()
    {
        HasShadow = false;
        CornerRadius = 6f;
        BorderColor = Accent;
        // Zero padding lets each child's own padding set the button's inner spacing.
        Padding = new Thickness(0, 0);

        // With no row or column definitions, all three children occupy the same cell. Only their
        // opacity decides which one is visible.
        Content = new Grid()
            .Children(ActivityIndicatorView(), GetInCartLabel(), GetNotInCartStackLayout())
            .Assign(out MainGrid);
    }

    /// <summary>
    /// Async void, so callers cannot await the animations or catch their exceptions. The previous
    /// status is recorded before any await. A newer call can therefore start its fades while an
    /// older call's fades are still running.
    /// </summary>
    public async void SetState(OrderItemState state)
    {
        // Skipping an unchanged status avoids restarting the same fades on every update.
        if (state.Status == _previousStatus)
        {
            return;
        }
        
        _previousStatus = state.Status;
        
        if (state.Status == ItemInOrderStatus.Processing)
        {
            // The 250 ms fade-in is not awaited. It runs alongside the 50 ms fade-outs, and the
            // method resumes once the fade-outs finish.
            ActivityIndicator?.FadeTo(1, 250);

            await Task.WhenAll(MainGrid.Children
                .Where(x => x != ActivityIndicator)
                .Select(async y => await y.FadeTo(0, 50)));
        }
        else if (state.Status == ItemInOrderStatus.NotInOrder)
        {
            InCartLabel?.FadeTo(1, 250);

            await Task.WhenAll(MainGrid.Children
                .Where(x => x != InCartLabel)
                .Select(async y => await y.FadeTo(0, 50)));
        }
        else
        {
            NotInCartStackLayout?.FadeTo(1, 250);

            await Task.WhenAll(MainGrid.Children
                .Where(x => x != NotInCartStackLayout)
                .Select(async y => await y.FadeTo(0, 50)));
        }
    }

    private ActivityIndicator ActivityIndicatorView()
    {
        return new ActivityIndicator { IsRunning = true }
            .Color(Accent)
            .Margin(0)
            .Opacity(0)
            .Size(15)
            .Center()
            .Assign(out ActivityIndicator);
    }

    private Label GetInCartLabel()
    {
        // The text is a literal rather than a localised resource.
        return new Label { Text = "Add to order" }
            .TextColor(Accent)
            .LineBreakMode(LineBreakMode.TailTruncation)
            .Padding(5)
            .Font("Semibold", size: 12)
            .Center()
            .Opacity(0)
            .Assign(out InCartLabel);
    }

    private StackLayout GetNotInCartStackLayout()
    {
        // A 16-unit frame with corner radius 8 makes a circular accent badge. The check glyph
        // inside is nudged 1 unit right by TranslationX.
        return new StackLayout
            {
                Padding = new Thickness(5),
                Spacing = 8,
                Orientation = StackOrientation.Horizontal,
            }
            .Children(
                new Label { Text = LocalisationHelper.Get(LocalisationResources.AddAdded) }
                    .TextColor(Accent)
                    .Font("Semibold", size: 12),
                new Frame
                    {
                        Padding = new Thickness(0, 0),
                        CornerRadius = 8,
                        BackgroundColor = Accent,
                        Content = new Label
                            {
                                TranslationX = 1,
                                Margin = new Thickness(0, 0),
                                FontSize = 8,
                                Text = FaIcons.Check.ToString(),
                                FontFamily = global::BraraRen.Mobile.Core.Style.Fonts.FA6Light,
                                TextColor = Color.White,
                            }.CenterVertical().CenterHorizontal().TextCenterHorizontal()
                    }
                    .CenterVertical()
                    .Size(16)
            )
            .Opacity(0)
            .Center()
            .Assign(out NotInCartStackLayout);
    }
}
