/*
 * Abstract base for the views that render scene items. Subclasses supply the in and out
 * animations. A response callback can be set, and font sizes are scaled through the shared Styles
 * instance. The generic form holds the item it displays.
 */
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Style;

using ReactiveUI;
using ReactiveUI.XamForms;

using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions
{
    public abstract class SceneItemView : ReactiveContentView<object>, ISetSceneItemResponse, IRegisterAsSelf
    {
        public abstract Task AnimateIn(uint duration);

        public abstract Task AnimateOut(uint duration);

        public virtual Func<object, Task>? SetResponse { get; set; }

        public double ScaledFontSize(double input)
        {
            return Styles.Instance.GetScaledFontSize(input);
        }
    }

    public abstract class SceneItemView<TItem> : SceneItemView where TItem : SceneItemBase
    {
        /// <summary>
        /// The item is fixed in the constructor and has a public setter, so it can be replaced
        /// later.
        /// </summary>
        public TItem Item { get; set; }

        public SceneItemView(TItem item)
        {
            Item = item;
        }
    }
}
