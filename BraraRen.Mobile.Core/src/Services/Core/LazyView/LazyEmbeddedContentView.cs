/*
 * Shows a centered spinner while it builds the wrapped view. If the view's binding context
 * requires it, PreInit is awaited. The view then replaces the spinner and the control is marked
 * loaded.
 */
using System;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Services.Core.LazyView
{
    public class LazyEmbeddedContentView : BaseLazyView
    {
        private readonly Lazy<View> _viewFactory;

        public LazyEmbeddedContentView(Lazy<View> viewFactory)
        {
            _viewFactory = viewFactory;
        }

        public override async ValueTask LoadViewAsync()
        {
            Content = new ActivityIndicator{ IsRunning = true }.Center();
            // Lazy builds the view once, so a later call to LoadViewAsync reuses the same
            // instance.
            var loaded = _viewFactory.Value;
            if (loaded.BindingContext is IHaveMandatoryPreInit m) await m.PreInit();
            Content = loaded;
            SetIsLoaded(true);
        }
    }
}
