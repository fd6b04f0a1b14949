/*
 * Shows an empty BoxView for a run-activity item; both animations finish at once because their
 * bodies await nothing.
 */
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Scene.Items.RunActivity;

public class RunActivitySceneView : SceneItemView<RunActivitySceneItem>
{
    public RunActivitySceneView(RunActivitySceneItem item) : base(item)
    {
        Content = new BoxView();
    }

    public override async Task AnimateIn(uint duration)
    {
    }

    public override async Task AnimateOut(uint duration)
    {
    }
}
