/*
 * Debug test page whose content is generated from its view model by the debug content generator;
 * it asks that view model to show its dialog whenever the page appears.
 */
using System;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Services.Core.DebugContent;
using BraraRen.Mobile.Core.Style;
using Xamarin.Essentials;

namespace BraraRen.Mobile.Core.Screens.Abstractions.Dialog.Test.Page
{
    [HideFromGoto]
    public class DialogTestPage : BasePage<DialogTestViewModel>
    {
        private readonly IDebugContentGenerator _debugContentGenerator;

        public DialogTestPage(
            DialogTestViewModel viewModel,
            IStyles styles,
            IDebugContentGenerator debugContentGenerator)
            : base(viewModel, styles)
        {
            _debugContentGenerator = debugContentGenerator;

            Content = _debugContentGenerator.GenerateDebugContentForViewModel<DialogTestPage, DialogTestViewModel>(
                this,
                viewModel
            );
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, not only the first, so the dialog is requested again
            // each time the page comes back into view.
            await ViewModel.ShowDialog();
        }
    }
}
