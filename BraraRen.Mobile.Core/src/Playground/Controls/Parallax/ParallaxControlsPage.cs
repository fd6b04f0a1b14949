/*
 * Parallax playground page that reuses the control host with a single "loader" configuration. That
 * configuration shows a LoadingView above a slider on a white control area, and the image slides
 * left in a loop.
 */
using System.Collections.Generic;
using BraraRen.Mobile.Core.Playground.Controls.Models;
using BraraRen.Mobile.Core.Services.Core.DebugContent;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Playground.Controls.Parallax;

[HideFromGoto]
public class ParallaxControlsPage : ControlHostPage
{
    public ParallaxControlsPage(ControlHostViewModel viewModel, IStyles styles) : base(viewModel, styles)
    {
        ControlView.BackgroundColor = Color.White;
    }

    public override List<ControlConfigurationDefinition> GetConfigurations()
    {
        return new List<ControlConfigurationDefinition>()
        {
            new ControlConfigurationDefinition()
            {
                Title = "loader",
                Description = "loader",
                GetControl = () => CreateLoader()
            }
        };
    }


    private View CreateLoader()
    {
        var c = new StackLayout
            {
                Spacing = 50,
                Children =
                {
                    new LoadingView().Assign(out var l1),
                    new Slider().Margin(20).Assign(out var slider)
                }
            }
            .CenterVertical();

        var a = new Animation(x =>
        {
            l1.Image.TranslationX = -x;
        }, 0, 170);

        // Runs under the name "x" on the page: TranslationX goes from 0 to -170 over 4000 ms,
        // ticking every 8 ms, then restarts from 0.
        this.Animate("x", a, rate: 8, length: 4000, repeat: () => true);

        return c;
    }
}
