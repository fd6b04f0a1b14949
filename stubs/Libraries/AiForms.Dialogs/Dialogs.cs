// Stand-in for AiForms.Dialogs (not served): custom dialogs and the loading overlay as the app uses
// them. Dialog.Instance.ShowAsync(view, viewModel) binds the view to the view model, shows it over the
// current (top-most) page until the view's DialogNotifier completes (true) or cancels (false), and
// returns that; the back key (OnBackPressed, from the Android stand-in) cancels the top dialog.
// Loading.Instance.Show/Hide mark the overlay shown while work runs. What is open is
// kept where the device can print it: Dialog.Instance.OpenViews and
// Loading.Instance.IsShowing/Message. Toast, ToastView and LoadingView are not used by the app and
// are left out; Dialog.Instance and Loading.Instance are typed as their classes (the app never
// names the library's IDialog, and the app has an IDialog of its own).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AiForms.Dialogs.Abstractions;
using Xamarin.Forms;

namespace AiForms.Dialogs
{
    public sealed class Dialog
    {
        private readonly List<DialogView> _open = new();

        public static Dialog Instance { get; } = new();

        /// <summary>The dialogs showing now, the last one on top.</summary>
        public IReadOnlyList<DialogView> OpenViews
        {
            get { lock (_open) return _open.ToArray(); }
        }

        /// <summary>
        /// Shows the view over the current page and waits until it is closed: true when completed,
        /// false when cancelled.
        /// </summary>
        public async Task<bool> ShowAsync(DialogView view, object viewModel = null)
        {
            var notifier = (DialogNotifier)view.DialogNotifier;
            var closed = notifier.Begin();

            // Bound before it joins the page, so it never inherits the page's context.
            view.BindingContext = viewModel;
            view.Parent = CurrentPage();
            view.SetUp();
            lock (_open) _open.Add(view);
            view.RunPresentationAnimation();

            var completed = await closed;

            view.RunDismissalAnimation();
            lock (_open) _open.Remove(view);
            view.TearDown();
            view.Parent = null;
            return completed;
        }

        /// <summary>
        /// The back key, which the top dialog's window gets before the page: the dialog is cancelled
        /// when it may be (IsCanceledOnTouchOutside) and takes the key either way. False when no
        /// dialog is open, so the key goes on to the page.
        /// </summary>
        public bool OnBackPressed()
        {
            var top = OpenViews.LastOrDefault();
            if (top == null) return false;
            if (top.IsCanceledOnTouchOutside) top.DialogNotifier.Cancel();
            return true;
        }

        /// <summary>The page the user sees: the top modal page, then the current page of containers.</summary>
        private static Page CurrentPage()
        {
            var page = Application.Current?.MainPage;
            if (page is null) return null;
            if (page.Navigation.ModalStack.LastOrDefault() is { } modal) page = modal;

            while (true)
            {
                var inner = page switch
                {
                    NavigationPage navigation => navigation.CurrentPage,
                    TabbedPage tabbed => tabbed.CurrentPage,
                    FlyoutPage flyout => flyout.Detail,
                    _ => null,
                };
                if (inner is null) return page;
                page = inner;
            }
        }
    }

    public sealed class Loading
    {
        private readonly object _gate = new();

        public static Loading Instance { get; } = new();

        public bool IsShowing { get; private set; }

        /// <summary>The text shown with the spinner while showing.</summary>
        public string Message { get; private set; }

        public void Show(string message = null, bool isCurrentScope = false)
        {
            lock (_gate)
            {
                Message = message;
                IsShowing = true;
            }
        }

        public void Hide()
        {
            lock (_gate)
            {
                IsShowing = false;
                Message = null;
            }
        }
    }
}

namespace AiForms.Dialogs.Abstractions
{
    /// <summary>A view shown in an overlay, with its placement and animations.</summary>
    public class ExtraView : ContentView
    {
        public LayoutAlignment HorizontalLayoutAlignment { get; set; } = LayoutAlignment.Center;

        public LayoutAlignment VerticalLayoutAlignment { get; set; } = LayoutAlignment.Center;

        /// <summary>Width as a fraction of the screen; negative means the view's own width.</summary>
        public double ProportionalWidth { get; set; } = -1;

        /// <summary>Height as a fraction of the screen; negative means the view's own height.</summary>
        public double ProportionalHeight { get; set; } = -1;

        public double CornerRadius { get; set; }

        /// <summary>Called once the view is shown.</summary>
        public virtual void RunPresentationAnimation()
        {
        }

        /// <summary>Called once the view is closed, as it goes.</summary>
        public virtual void RunDismissalAnimation()
        {
        }
    }

    public class DialogView : ExtraView
    {
        public DialogView() => DialogNotifier = new DialogNotifier();

        /// <summary>Closes the dialog: Complete for a result, Cancel to dismiss.</summary>
        public IDialogNotifier DialogNotifier { get; }

        /// <summary>Whether a tap outside the view (or the back button) cancels the dialog.</summary>
        public bool IsCanceledOnTouchOutside { get; set; } = true;

        public Color OverlayColor { get; set; } = Color.FromRgba(0, 0, 0, 0.2);

        /// <summary>Whether the view is laid out over the current page's area rather than the screen.</summary>
        public bool UseCurrentPageLocation { get; set; }

        /// <summary>Called when the dialog is about to show, after it is bound.</summary>
        public virtual void SetUp()
        {
        }

        /// <summary>Called when the dialog has closed.</summary>
        public virtual void TearDown()
        {
        }
    }

    public interface IDialogNotifier
    {
        void Complete();

        void Cancel();
    }

    internal sealed class DialogNotifier : IDialogNotifier
    {
        private TaskCompletionSource<bool> _closed = New();

        private static TaskCompletionSource<bool> New() => new(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>Starts a showing; the task ends at the first Complete (true) or Cancel (false).</summary>
        internal Task<bool> Begin()
        {
            if (_closed.Task.IsCompleted) _closed = New();
            return _closed.Task;
        }

        public void Complete() => _closed.TrySetResult(true);

        public void Cancel() => _closed.TrySetResult(false);
    }
}

namespace AiForms.Dialogs.Renderers
{
    /// <summary>Keeps this imported namespace in existence; nothing in it is used.</summary>
    internal static class NamespacePlaceholder
    {
    }
}
