/*
 * Non-generic root for the app's content views, implementing the IRegisterAsSelf marker. It keeps
 * the injected styles and uses their implicit resources as the view's resource dictionary.
 */
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Abstractions.ContentView;

public abstract class BaseContentView : global::Xamarin.Forms.ContentView, IRegisterAsSelf
{
    protected readonly IStyles Styles;

    protected BaseContentView(IStyles styles)
    {
        Styles = styles;
        // A null styles argument leaves Resources set to null.
        Resources = Styles?.Implicit;
    }

}
