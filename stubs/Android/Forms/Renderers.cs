// Stand-in for the Xamarin.Forms.Platform.Android renderers that BraraRen.Mobile.Android derives from (ButtonRenderer,
// EditorRenderer with its FormsEditText) and the helpers it calls (ElementChangedEventArgs,
// Color.ToAndroid). A renderer given an element makes its native control (CreateNativeControl) and
// raises OnElementChanged, where a subclass adjusts the control, and registers itself as the element's
// renderer (Platform.GetRenderer). The device shows elements as text, so it creates no renderers.
using System;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IDisposable
    {
        VisualElement Element { get; }

        event EventHandler<VisualElementChangedEventArgs> ElementChanged;

        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement)
        {
        }
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.View, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) => Context = context;

        protected Context Context { get; }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public event EventHandler<VisualElementChangedEventArgs> ElementChanged;

        public void SetElement(TElement element)
        {
            var old = Element;
            Element = element;
            if (old != null) Platform.SetRenderer(old, null);
            if (element != null) Platform.SetRenderer(element, this);
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) =>
            ElementChanged?.Invoke(this, new VisualElementChangedEventArgs(e.OldElement, e.NewElement));
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected virtual TNativeView CreateNativeControl() => default;

        protected void SetNativeControl(TNativeView control) => Control = control;

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (e.NewElement != null && Control == null) SetNativeControl(CreateNativeControl());
            base.OnElementChanged(e);
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// The Android button is made without the renderer's context, whereas Android's own Button
        /// constructors all take one.
        /// </summary>
        protected override global::Android.Widget.Button CreateNativeControl() => new();
    }

    public class FormsEditText : global::Android.Widget.EditText
    {
        /// <summary>
        /// The context is ignored here, unlike Android's EditText, which is built on the context it
        /// is given.
        /// </summary>
        public FormsEditText(Context context)
        {
        }
    }

    public abstract class EditorRendererBase<TControl> : ViewRenderer<Editor, TControl> where TControl : global::Android.Widget.EditText
    {
        protected EditorRendererBase(Context context) : base(context)
        {
        }
    }

    public class EditorRenderer : EditorRendererBase<FormsEditText>
    {
        public EditorRenderer(Context context) : base(context)
        {
        }

        protected override FormsEditText CreateNativeControl() => new(Context);
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) => self.IsDefault
            ? global::Android.Graphics.Color.Argb(0, 0, 0, 0)
            : global::Android.Graphics.Color.Argb((int)(self.A * 255), (int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255));
    }
}
