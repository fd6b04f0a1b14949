/*
 * Adapts the scene runner page to onboarding by mapping each onboarding scene item to its view.
 * Welcome items get a view built directly. Content-view items get a view resolved through the
 * container and then initialized. Any other item falls back to the base page.
 */
using System;
using System.Threading.Tasks;
using DryIoc;
using BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.Welcome;
using BraraRen.Mobile.Core.Screens.Scene;
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;
using BraraRen.Mobile.Core.Screens.Scene.Items.ContentView;
using BraraRen.Mobile.Core.Style;
using Serilog;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Onboarding
{
    public class OnboardingPage : SceneRunnerPage
    {
        public OnboardingPage(OnboardingViewModel viewModel, IStyles styles, Lazy<IContainer> containerFactory) : base(viewModel, styles, containerFactory)
        {
            // The view model calls this delegate to fade the whole page content to fully
            // transparent when it leaves.
            viewModel.AnimateOut = () => Content.FadeTo(0);
        }

        public override async Task<SceneItemView> GetContentForItem<TItem>(TItem item)
        {
            switch (item)
            {
                case WelcomeItem wcItem:
                    return new WelcomeItemView(wcItem);
                case ContentViewItem cvItem:
                    var contentView = cvItem.GetView(Container);
                    return await new ContentViewSceneItemView(cvItem, contentView).Init();
                default:
                    return await base.GetContentForItem(item);
            }
        }
    }
}
