// Stand-in for Prism.Forms' dialog services: IPageDialogService (alerts, prompts and action
// sheets shown through Xamarin.Forms' Page.DisplayAlert/DisplayPromptAsync/DisplayActionSheet on
// the page on screen), IDialogService (a view registered under a name, shown over the current
// page on a modal page until its view model raises RequestClose), and IDeviceService.
using System;
using System.Linq;
using System.Threading.Tasks;
using Prism.AppModel;
using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services.Dialogs.Xaml;
using Xamarin.Forms;

namespace Prism.Services
{
    public interface IPageDialogService
    {
        /// <summary>True when the accept button was pressed.</summary>
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);

        Task DisplayAlertAsync(string title, string message, string cancelButton);

        /// <summary>Presses the button chosen; dismissing the sheet presses its cancel button.</summary>
        Task DisplayActionSheetAsync(string title, params IActionSheetButton[] buttons);

        /// <summary>The text entered, or null when cancelled.</summary>
        Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = default, int maxLength = -1, KeyboardType keyboardType = KeyboardType.Default, string initialValue = "");
    }

    public class PageDialogService : IPageDialogService
    {
        readonly IApplicationProvider _applicationProvider;
        readonly IKeyboardMapper _keyboardMapper;

        public PageDialogService(IApplicationProvider applicationProvider, IKeyboardMapper keyboardMapper)
        {
            _applicationProvider = applicationProvider;
            _keyboardMapper = keyboardMapper;
        }

        Page Page =>
            PageUtilities.GetCurrentPage(_applicationProvider.MainPage)
            ?? throw new InvalidOperationException("No page is shown to display the dialog on");

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton) =>
            Page.DisplayAlert(title, message, acceptButton, cancelButton);

        public Task DisplayAlertAsync(string title, string message, string cancelButton) =>
            Page.DisplayAlert(title, message, cancelButton);

        public async Task DisplayActionSheetAsync(string title, params IActionSheetButton[] buttons)
        {
            buttons ??= Array.Empty<IActionSheetButton>();
            var cancel = buttons.FirstOrDefault(b => b.IsCancel);
            var others = buttons.Where(b => !b.IsCancel).Select(b => b.Text).ToArray();

            var pressed = await Page.DisplayActionSheet(title, cancel?.Text, null, others);

            var button = pressed == null ? cancel : buttons.FirstOrDefault(b => b.Text == pressed) ?? cancel;
            button?.PressButton();
        }

        public Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = default, int maxLength = -1, KeyboardType keyboardType = KeyboardType.Default, string initialValue = "") =>
            Page.DisplayPromptAsync(title, message, accept, cancel, placeholder, maxLength, _keyboardMapper.Map(keyboardType), initialValue);
    }

    /// <summary>
    /// Prism's IActionSheetButton also has IsDestroy, and its ActionSheetButton has
    /// CreateDestroyButton; this stub has neither, so DisplayActionSheetAsync passes null and never
    /// shows a destruction button.
    /// </summary>
    public interface IActionSheetButton
    {
        string Text { get; }
        bool IsCancel { get; }
        void PressButton();
    }

    public class ActionSheetButton : IActionSheetButton
    {
        readonly Action _action;

        ActionSheetButton(string text, Action action, bool isCancel)
        {
            Text = text;
            _action = action;
            IsCancel = isCancel;
        }

        public string Text { get; }
        public bool IsCancel { get; }

        public void PressButton() => _action?.Invoke();

        public static IActionSheetButton CreateButton(string text, Action action) => new ActionSheetButton(text, action, false);

        public static IActionSheetButton CreateButton<T>(string text, Action<T> action, T parameter) =>
            new ActionSheetButton(text, () => action?.Invoke(parameter), false);

        public static IActionSheetButton CreateCancelButton(string text, Action action) => new ActionSheetButton(text, action, true);
    }

    public interface IDeviceService
    {
        string RuntimePlatform { get; }
        void BeginInvokeOnMainThread(Action action);
    }

    public class DeviceService : IDeviceService
    {
        public string RuntimePlatform => Device.RuntimePlatform;

        public void BeginInvokeOnMainThread(Action action) => Device.BeginInvokeOnMainThread(action);
    }
}

namespace Prism.Services.Dialogs
{
    public interface IDialogParameters : IParameters
    {
    }

    public class DialogParameters : ParametersBase, IDialogParameters
    {
    }

    public interface IDialogResult
    {
        Exception Exception { get; }
        IDialogParameters Parameters { get; }
    }

    sealed class DialogResult : IDialogResult
    {
        public Exception Exception { get; set; }
        public IDialogParameters Parameters { get; set; }
    }

    /// <summary>Implemented by a dialog's view model (or by the dialog view itself).</summary>
    public interface IDialogAware
    {
        bool CanCloseDialog();
        void OnDialogClosed();
        void OnDialogOpened(IDialogParameters parameters);
        event Action<IDialogParameters> RequestClose;
    }

    public interface IDialogService
    {
        /// <summary>
        /// Shows the view registered under <paramref name="name"/>; <paramref name="callback"/>
        /// gets the parameters the dialog closed with, or the exception that stopped it.
        /// </summary>
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public static class IDialogServiceExtensions
    {
        public static Task<IDialogResult> ShowDialogAsync(this IDialogService dialogService, string name, IDialogParameters parameters = null)
        {
            var completion = new TaskCompletionSource<IDialogResult>();
            dialogService.ShowDialog(name, parameters, result => completion.TrySetResult(result));
            return completion.Task;
        }
    }

    /// <summary>
    /// Resolves the view from the container (registered as object under the dialog's name), calls
    /// OnDialogOpened and shows it centred on a modal page over a dimmed background. RequestClose
    /// (or the back button, or a background tap with "closeOnBackgroundTapped") closes it when
    /// CanCloseDialog agrees; then OnDialogClosed and the callback run.
    /// </summary>
    public class DialogService : IDialogService
    {
        const string CloseOnBackgroundTapped = "closeOnBackgroundTapped";

        readonly IApplicationProvider _applicationProvider;
        readonly IContainerProvider _containerProvider;

        public DialogService(IApplicationProvider applicationProvider, IContainerProvider containerProvider)
        {
            _applicationProvider = applicationProvider;
            _containerProvider = containerProvider;
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback) =>
            _ = ShowDialogAsync(name, parameters ?? new DialogParameters(), callback);

        async Task ShowDialogAsync(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            try
            {
                var mainPage = _applicationProvider.MainPage ?? throw new InvalidOperationException("No page is shown to show the dialog over");
                var view = _containerProvider.Resolve(typeof(object), name) as View
                    ?? throw new ArgumentException($"The dialog '{name}' is not a Xamarin.Forms View", nameof(name));
                var aware = view.BindingContext as IDialogAware ?? view as IDialogAware
                    ?? throw new ArgumentException($"Neither the dialog '{name}' nor its BindingContext implements IDialogAware", nameof(name));

                var closed = false;
                DialogHostPage host = null;

                async void Close(IDialogParameters result)
                {
                    if (closed) return;
                    try
                    {
                        if (!aware.CanCloseDialog()) return;
                        closed = true;
                        aware.RequestClose -= Close;
                        if (mainPage.Navigation.ModalStack.LastOrDefault() == host)
                            await PageNavigationService.Change(() => mainPage.Navigation.PopModalAsync(false));
                        aware.OnDialogClosed();
                        callback?.Invoke(new DialogResult { Parameters = result ?? new DialogParameters() });
                    }
                    catch (Exception e)
                    {
                        callback?.Invoke(new DialogResult { Exception = e, Parameters = result ?? new DialogParameters() });
                    }
                }

                host = new DialogHostPage(view, parameters.GetValue<bool?>(CloseOnBackgroundTapped) == true, () => Close(null));
                aware.RequestClose += Close;
                aware.OnDialogOpened(parameters);
                await PageNavigationService.Change(() => mainPage.Navigation.PushModalAsync(host, false));
            }
            catch (Exception e)
            {
                callback?.Invoke(new DialogResult { Exception = e });
            }
        }
    }

    /// <summary>The modal page a dialog is shown on: a dimmed background with the dialog view centred.</summary>
    sealed class DialogHostPage : ContentPage
    {
        readonly View _dialog;
        readonly Action _close;

        public DialogHostPage(View dialog, bool closeOnBackgroundTapped, Action close)
        {
            _dialog = dialog;
            _close = close;
            BackgroundColor = Color.Transparent;

            var mask = new BoxView { Color = Color.Black, Opacity = 0.5 };
            if (closeOnBackgroundTapped)
                mask.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(close) });

            dialog.HorizontalOptions = LayoutOptions.Center;
            dialog.VerticalOptions = LayoutOptions.Center;
            Content = new Grid { Children = { mask, dialog } };
        }

        /// <summary>DialogLayout's relative width is a fraction of this page's width.</summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            if (DialogLayout.GetRelativeWidthRequest(_dialog) is double relativeWidth) _dialog.WidthRequest = width * relativeWidth;
            base.OnSizeAllocated(width, height);
        }

        protected override bool OnBackButtonPressed()
        {
            _close();
            return true;
        }
    }
}

namespace Prism.Services.Dialogs.Xaml
{
    /// <summary>The width of a dialog view relative to the page it is shown over (0.8 = 80%).</summary>
    public static class DialogLayout
    {
        /// <summary>
        /// RelativeWidthRequest is the only attached property in this stub, while Prism's
        /// DialogLayout also has others such as RelativeHeightRequest.
        /// </summary>
        public static readonly BindableProperty RelativeWidthRequestProperty =
            BindableProperty.CreateAttached("RelativeWidthRequest", typeof(double?), typeof(DialogLayout), null);

        public static double? GetRelativeWidthRequest(BindableObject view) => (double?)view.GetValue(RelativeWidthRequestProperty);

        public static void SetRelativeWidthRequest(BindableObject view, double? value) => view.SetValue(RelativeWidthRequestProperty, value);
    }
}
