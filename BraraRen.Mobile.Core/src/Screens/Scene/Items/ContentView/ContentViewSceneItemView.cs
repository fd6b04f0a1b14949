/*
 * Wraps a resolved ContentView as a scene step and forwards the scene's contracts to the view's
 * binding context. These contracts are response setting, proceed-button control, initialization
 * and appearing. When the binding context does not implement a contract, getters return null,
 * setters and hooks do nothing, and an enabled tap returns Continue. The view starts invisible and
 * fades in and out.
 */
using BraraRen.Mobile.Core.Screens.Abstractions.Markers;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;
using BraraRen.Mobile.Core.Screens.Scene.Models;

using Newtonsoft.Json;

using System;
using System.Reactive.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Scene.Items.ContentView
{
    public class ContentViewSceneItemView : SceneItemView<ContentViewItem>, IControlExternalProceedButton, ISceneItemOnAppearing
    {
        public override Func<object, Task> SetResponse
        {
            // The response callback is stored on the binding context, not on this view. It reads
            // as null when no binding context supports it.
            get => (Content?.BindingContext as ISetSceneItemResponse)?.SetResponse;
            set
            {
                var bindingContextConcrete = Content?.BindingContext as ISetSceneItemResponse;

                if (bindingContextConcrete != null)
                {
                    bindingContextConcrete.SetResponse = value;
                }
            }
        }
        public ContentViewSceneItemView(ContentViewItem item, Xamarin.Forms.ContentView cv)
            : base(item)
        {
            Content = cv;
            // Starts fully transparent so that AnimateIn has something to fade in from.
            cv.Opacity = 0;
        }



        public override Task AnimateIn(uint duration)
        {
            // Fades to full opacity over a fixed 250 ms.
            return Content.FadeTo(1, 250);
        }

        public override async Task AnimateOut(uint duration)
        {
            // The view model runs its own leave animation first, and the fade out follows once it
            // finishes.
            if (Content.BindingContext is IAnimateTransitions animate)
            {
                await animate.AnimateDisappearing();
            }

            await Content.FadeTo(0, 250);
        }

        public SelrefenButtonState? GetDesiredState()
        {
            return (Content?.BindingContext as IControlExternalProceedButton)?.GetDesiredState();
        }

        public async Task OnDisabledButtonTap()
        {
            if (Content?.BindingContext is IControlExternalProceedButton ibm)
            {
                await ibm.OnDisabledButtonTap();
            }
        }

        public Task<ExternalProceedButtonInterceptOutcome> OnEnabledButtonTap()
        {
            if (Content?.BindingContext is IControlExternalProceedButton ibm)
            {
                return ibm.OnEnabledButtonTap();
            }

            // Without a controlling binding context, the tap lets the scene proceed.
            return Task.FromResult(ExternalProceedButtonInterceptOutcome.Continue);
        }

        public IExternalProceedButtonStateController? ProceedButtonStateController
        {
            get => (Content?.BindingContext as IControlExternalProceedButton)?.ProceedButtonStateController;
            set
            {
                if (Content?.BindingContext is IControlExternalProceedButton ibm)
                {
                    ibm.ProceedButtonStateController = value;
                }
            }
        }

        public async Task<SceneItemView> Init()
        {
            if(Content.BindingContext is ViewModelBase vmb)
            {
                // A ViewModelBase binding context is initialized with null navigation parameters.
                // The method returns this so the call can be awaited inline.
                await vmb.InitializeAsync(null);
            }
            return this;
        }

        public async Task OnAppearing()
        {
            // Both the binding context and the content view get the appearing call when both
            // implement it, in that order.
            if(Content.BindingContext is ISceneItemOnAppearing onApp)
            {
                await onApp.OnAppearing();
            }

            if(Content is ISceneItemOnAppearing onAppContent)
            {
                await onAppContent.OnAppearing();
            }
        }
    }
}
