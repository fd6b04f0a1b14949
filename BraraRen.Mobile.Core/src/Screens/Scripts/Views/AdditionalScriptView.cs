/*
 * Puts one prescription into a flat Frame that holds an Expander. The header is always shown, and
 * the details view is produced from a template as the expandable content. Both child views are
 * created here without their own view model and read the same PrescriptionWrapper through the
 * inherited binding context.
 */
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Scripts.Views;

public class AdditionalScriptView : ReactiveContentView<PrescriptionWrapper>
{
    public AdditionalScriptView()
    {
        // HasShadow false keeps the card flat.
        Content = new Frame
        {
            HasShadow = false,
            Content = new Expander
            {
                AnimationLength = 0,
                Header = new AdditionalScriptHeaderView(),
                ContentTemplate = new DataTemplate((() => new Grid
                {
                    Children =
                    {
                        new AdditionalScriptDetailsView(),
                        new BoxView
                        {
                            BackgroundColor = NewColours.Slate.MultiplyAlpha(0.1f)
                        }
                            .Height(1)
                            .Top()
                            .Margin(20, 0)
                    }
                }))
            }
        };
    }
}
