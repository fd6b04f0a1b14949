// Stand-in for Xamarin.CommunityToolkit.UI.Views.BaseLazyView: a ContentView whose content is built
// when LoadViewAsync is called (by its owner, or by a TabView showing it), which then marks it loaded.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public abstract class BaseLazyView : ContentView, IDisposable
    {
        static readonly BindablePropertyKey IsLoadedPropertyKey = BindableProperty.CreateReadOnly(nameof(IsLoaded), typeof(bool), typeof(BaseLazyView), false);

        public static readonly BindableProperty IsLoadedProperty = IsLoadedPropertyKey.BindableProperty;

        public bool IsLoaded => (bool)GetValue(IsLoadedProperty);

        protected void SetIsLoaded(bool isLoaded) => SetValue(IsLoadedPropertyKey, isLoaded);

        public abstract ValueTask LoadViewAsync();

        public void Dispose()
        {
            if (Content is IDisposable disposable)
                disposable.Dispose();
        }
    }
}
