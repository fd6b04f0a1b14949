/*
 * Entry point for showing dialogs. Native alerts, prompts and action sheets pass straight through
 * to Prism's page dialog service. Choice lists, the styled action sheet and custom popups are
 * shown through AiForms.Dialogs, each paired with a view model. Where a popup reports a value, the
 * service builds the view model, awaits the popup, then returns the view model's Result task
 * instead of the show call's bool. Dependencies other than the page dialog service are wrapped in
 * Lazy and resolved on first use.
 */
using System;
using AiForms.Dialogs.Abstractions;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Dialog.ActionSheet;
using BraraRen.Mobile.Core.Screens.Scripts.Dialogs;
using BraraRen.Mobile.Core.Screens.Scripts.Dialogs.Base;
using ReactiveMarbles.Core;
using Serilog;
using Prism.Services;
using System.Threading.Tasks;
using System.Linq;
using BraraRen.Mobile.Core.Services.Core.Dialog.Dialogs.Choice;
using AiForms.Dialogs;
using DryIoc;

namespace BraraRen.Mobile.Core.Services.Core.Dialog
{
    /// <summary>
    /// Logging comes from ServiceBase through the lazy logger passed to its constructor.
    /// </summary>
    public class MobileDialogService : ServiceBase<MobileDialogService>, IMobileDialogService
    {
        private readonly IPageDialogService _pageDialogService;
        private readonly Lazy<Core.VmToView.IVmToViewProvider> _vmToViewProviderFactory;
        private readonly Lazy<IContainer> _containerFactory;
        private readonly Lazy<Xamarin.Essentials.Interfaces.IAppInfo> _appInfoFactory;

        protected Core.VmToView.IVmToViewProvider VmToViewProvider => _vmToViewProviderFactory.Value;

        protected IContainer Container => _containerFactory.Value;
        protected Xamarin.Essentials.Interfaces.IAppInfo AppInfo => _appInfoFactory.Value;

        public MobileDialogService(
            Lazy<ILogger> loggerFactory,
            IPageDialogService pageDialogService,
            Lazy<Core.VmToView.IVmToViewProvider> vmToViewProviderFactory,
            Lazy<IContainer> containerFactory,
            Lazy<Xamarin.Essentials.Interfaces.IAppInfo> appInfoFactory
        ) : base(loggerFactory)
        {
            _pageDialogService = pageDialogService;
            _vmToViewProviderFactory = vmToViewProviderFactory;
            _containerFactory = containerFactory;
            _appInfoFactory = appInfoFactory;
        }

        /// <summary>
        /// Two-button alert: the task yields true when acceptButton is pressed and false for
        /// cancelButton.
        /// </summary>
        public Task<bool> DisplayNativeAlertAsync(
            string title,
            string message,
            string acceptButton,
            string cancelButton)
        {
            return _pageDialogService.DisplayAlertAsync(
                title,
                message,
                acceptButton,
                cancelButton);
        }

        /// <summary>
        /// One-button alert that completes when dismissed and returns no choice.
        /// </summary>
        public Task DisplayNativeAlertAsync(
            string title,
            string message,
            string cancelButton = "OK")
        {
            return _pageDialogService.DisplayAlertAsync(
                title,
                message,
                cancelButton);
        }

        public Task DisplayNativeActionSheetAsync(
            string title,
            params IActionSheetButton[] buttons)
        {
            return _pageDialogService.DisplayActionSheetAsync(
                title,
                buttons);
        }

        public Task<string> DisplayNativePromptAsync(
            string title,
            string message,
            string initialValue,
            Prism.AppModel.KeyboardType keyboardType = Prism.AppModel.KeyboardType.Default,
            string accept = "OK")
        {
            // Prism's order is accept, cancel, placeholder, maxLength, keyboard, initial value, so
            // this passes a fixed "Cancel" label, no placeholder and -1 for no length limit. The
            // task yields the entered text, or null on cancel.
            return _pageDialogService.DisplayPromptAsync(
                title,
                message,
                accept,
                "Cancel",
                null,
                -1,
                keyboardType,
                initialValue);
        }

        /// <summary>
        /// Shows an OK-style button plus a fixed "Cancel" and discards which one was pressed.
        /// </summary>
        public async Task Alert(string title, string message, string okButtonText = "Ok")
        {
            await DisplayNativeAlertAsync(
                title,
                message,
                okButtonText,
                "Cancel");
        }

        /// <summary>
        /// Returns the option the user picked. After a cancel, it returns whatever
        /// ChoiceDialogViewModel yields once SetCancelled has run.
        /// </summary>
        public async Task<TOption> Choose<TOption>(ChoiceDialogConfiguration<TOption> config)
        {
            var choiceVm = new ChoiceDialogViewModel<TOption>(config);

            // Closed by back or a tap outside, the dialog set no result: that is a cancel.
            if (!await AiForms.Dialogs.Dialog.Instance.ShowAsync(
                new ChoiceDialogView<TOption>(),
                choiceVm))
                choiceVm.SetCancelled();

            // Awaiting Result rather than the show call gives the view model's chosen value.
            return await choiceVm.Result;
        }

        /// <summary>
        /// Creates TView through its parameterless constructor and shows it bound to the given view
        /// model. The bool is ShowAsync's, which the callers above read as false when the popup
        /// closed with no result.
        /// </summary>
        public async Task<bool> DisplayCustom<TView>(IRxObject viewModel) where TView : DialogView
        {
            return await AiForms.Dialogs.Dialog.Instance.ShowAsync(
                Activator.CreateInstance<TView>(),
                viewModel);
        }

        public Task DisplayCustom(string identifier)
        {
            // Maps a string key to a popup. An unknown key shows nothing and returns a task that
            // is already complete.
            return identifier switch
            {
                "quick-facts-welcome-to-your-new-medication-list" =>
                    DisplayCustom<QuickFactsSheetDialogView>(
                        Container.Resolve<WelcomeToYourNewMedicationListDialogViewModel>()),

                _ => Task.CompletedTask
            };
        }

        public async Task<ActionSheetAction> DisplaySheetActionSheet(string title, string message, params ActionSheetAction[] actions)
        {
            // AllowCancel is always on, and the actions array is copied into the config's list.
            var dialog = new ActionSheetConfig()
            {
                Title = title,
                AllowCancel = true,
                Message = message,
                Actions = actions.ToList()
            };

            var vm = new ActionSheetDialogViewModel(dialog);

            // Closed by back or a tap outside, the sheet set no result: that is a cancel.
            if (!await DisplayCustom<ActionSheetDialogView>(vm))
                vm.SetCancelled();

            // Yields the action the user tapped, or the view model's cancel result after
            // SetCancelled.
            return await vm.Result;
        }
    }
}
