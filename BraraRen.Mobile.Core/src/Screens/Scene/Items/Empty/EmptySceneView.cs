/*
 * A placeholder scene view showing a plain green box. Its animations complete at once.
 */
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;

using Newtonsoft.Json;

using System.Reactive.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Scene.Items.Empty
{
    public class EmptySceneView : SceneItemView<EmptySceneItem>
    {
        public EmptySceneView(EmptySceneItem item)
            : base(item)
        {
            // The box fills the view's content area.
            Content = new BoxView {  BackgroundColor = Color.Green };
        }

        public override Task AnimateIn(uint duration)
        {
            return Task.CompletedTask;
        }

        public override Task AnimateOut(uint duration)
        {
            return Task.CompletedTask;
        }
    }
}
