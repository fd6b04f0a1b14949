/*
 * Subclasses ActiveScriptListEnterActivationDetailsPage without adding any behaviour; its
 * constructor forwards the view model and styles unchanged, giving a distinct page type over the
 * same layout and logic.
 */
using BraraRen.Mobile.Core.Screens.Scene;
using BraraRen.Mobile.Core.Style;
using Prism.Behaviors;
using Prism.Events;
using Prism.Modularity;
using Prism.Navigation;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList
{
    public class ActiveScriptListEnterActivationDetailsModalPage : ActiveScriptListEnterActivationDetailsPage
    {
        public ActiveScriptListEnterActivationDetailsModalPage(ActiveScriptListEnterActivationDetailsViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
        }
    }
}
