/*
 * Builds the Xamarin.Forms view for a scene item from the types named in its config by resolving
 * them from a DryIoc container.
 */
using BraraRen.Mobile.Core.Screens.Abstractions.Markers;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;
using BraraRen.Mobile.Core.Screens.Scene.Models;


namespace BraraRen.Mobile.Core.Screens.Scene.Items.ContentView
{
    public class ContentViewItem : SceneItem<ContentViewItemConfig>
    {
        public Xamarin.Forms.ContentView GetView(DryIoc.IContainer container)
        {
            var argsAction = Config.GetArgs;

            // With an args factory, the view model is resolved with those arguments and passed to
            // the view's constructor. Without one, the view is resolved on its own. The factory is
            // called on each GetView call.
            if (argsAction != null)
            {
                var viewModel = container.Resolve(Config.ViewModelType, args: argsAction());

                return (Xamarin.Forms.ContentView)container.Resolve(Config.ContentViewType, new[] { viewModel });
            }
            else
            {
                return (Xamarin.Forms.ContentView)container.Resolve(Config.ContentViewType);
            }
        }
    }
}
