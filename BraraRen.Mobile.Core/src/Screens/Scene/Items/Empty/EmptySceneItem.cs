/*
 * A blank scene step that cannot go back and is kept out of the back stack.
 */
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;

namespace BraraRen.Mobile.Core.Screens.Scene.Items.Empty
{
    public class EmptySceneItem : SceneItem<object>
    {
        public EmptySceneItem()
        {
            HeadingTitle = string.Empty;
            CanGoBack = false;
            IncludeInBackStack = false;
        }
    }
}
