// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity and Platform: LoadApplication
// makes the application's main page (and the modal pages over it) what the activity shows; the
// activity's start/stop become the application's Start/Sleep/Resume; an app link (a VIEW intent with
// an address) goes to Application.SendOnAppLinkRequestReceived; the back key goes to the top modal
// page or the main page. When the main thread goes idle the platform lays the shown pages out to the
// screen, marks their elements platform-enabled and sends Appearing/Disappearing as the page on screen
// changes, and a scroll view scrolls where it is asked to (what the renderers do on a phone). Page.DisplayAlert/DisplayActionSheet/DisplayPromptAsync arrive through MessagingCenter and
// stay open (Popups) until answered, as does the date dialog a focused DatePicker opens. The elements are
// not drawn: the device prints them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private bool _started;

        /// <summary>The platform of the loaded application (null before LoadApplication).</summary>
        public Platform Platform { get; private set; }

        protected void LoadApplication(Application application)
        {
            if (!Forms.IsInitialized) throw new InvalidOperationException("Call Forms.Init() before LoadApplication");
            if (application == null) throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            Platform?.Dispose();
            Platform = new Platform(application);
            CheckForAppLink(Intent);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_started) Platform?.Application.SendResume();
            else Platform?.Application.SendStart();
            _started = true;
        }

        protected override void OnStop()
        {
            base.OnStop();
            Platform?.Application.SendSleep();
        }

        protected override void OnDestroy()
        {
            Platform?.Dispose();
            base.OnDestroy();
        }

        protected override void OnNewIntent(global::Android.Content.Intent intent)
        {
            base.OnNewIntent(intent);
            CheckForAppLink(intent);
        }

        /// <summary>The back key goes to the pages; when none of them takes it nothing happens.</summary>
        public override void OnBackPressed() => Platform?.SendBackButtonPressed();

        private void CheckForAppLink(global::Android.Content.Intent intent)
        {
            if (intent?.Action != global::Android.Content.Intent.ActionView || string.IsNullOrWhiteSpace(intent.DataString)) return;
            Platform?.Application.SendOnAppLinkRequestReceived(new Uri(intent.DataString));
        }
    }

    public enum PopupKind
    {
        Alert,
        ActionSheet,
        Prompt,
        /// <summary>The date dialog a focused DatePicker opens: its Text is the date (yyyy-MM-dd).</summary>
        Date,
    }

    /// <summary>An alert, action sheet or prompt on screen, until one of its buttons is pressed.</summary>
    public sealed class Popup
    {
        private readonly Action<string> _answer;

        internal Popup(PopupKind kind, string title, string message, IEnumerable<string> buttons, string cancel, Action<string> answer)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Buttons = buttons.Where(b => !string.IsNullOrEmpty(b)).ToArray();
            CancelButton = cancel;
            _answer = answer;
        }

        public PopupKind Kind { get; }
        public string Title { get; }
        public string Message { get; }

        /// <summary>The buttons (for an action sheet, its choices too) in the order shown.</summary>
        public IReadOnlyList<string> Buttons { get; }

        /// <summary>The button the back key presses (null: the back key just closes it).</summary>
        public string CancelButton { get; }

        public string Placeholder { get; internal init; }

        /// <summary>The text typed into a prompt.</summary>
        public string Text { get; set; }

        internal event Action Closed;

        /// <summary>Presses the button with this text (null: dismissed without a button).</summary>
        public void Press(string button)
        {
            Closed?.Invoke();
            _answer(button);
        }
    }

    public class Platform : IDisposable
    {
        public static readonly BindableProperty RendererProperty =
            BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), default(IVisualElementRenderer));

        private readonly Application _application;
        private readonly List<Popup> _popups = new();
        private readonly IdleHandler _idle;
        private List<Page> _shown = new();

        internal Platform(Application application)
        {
            _application = application;
            Current = this;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (_, a) => Open(new Popup(
                PopupKind.Alert, a.Title, a.Message, new[] { a.Accept, a.Cancel }, a.Cancel,
                b => a.SetResult(b != null && b == a.Accept))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (_, a) => Open(new Popup(
                PopupKind.ActionSheet, a.Title, null, new[] { a.Destruction }.Concat(a.Buttons ?? Enumerable.Empty<string>()).Append(a.Cancel), a.Cancel,
                b => a.SetResult(b))));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (_, a) =>
            {
                Popup popup = null;
                popup = new Popup(PopupKind.Prompt, a.Title, a.Message, new[] { a.Accept, a.Cancel }, a.Cancel,
                    b => a.SetResult(b != null && b == a.Accept ? popup.Text ?? "" : null))
                {
                    Placeholder = a.Placeholder,
                    Text = a.InitialValue,
                };
                Open(popup);
            });
            _idle = new IdleHandler(this);
            Looper.MainLooper.Queue.AddIdleHandler(_idle);
        }

        /// <summary>The platform of the application shown now.</summary>
        public static Platform Current { get; private set; }

        public Application Application => _application;

        /// <summary>The application's main page.</summary>
        public Page Page => _application.MainPage;

        /// <summary>The modal pages over the main page, the top one last.</summary>
        public IReadOnlyList<Page> ModalStack => _application.MainPage?.Navigation.ModalStack ?? Array.Empty<Page>();

        /// <summary>The page the user sees: the top modal page, else the main page.</summary>
        public Page TopPage => ModalStack.LastOrDefault() ?? Page;

        /// <summary>The alerts, action sheets and prompts open now, the top one last.</summary>
        public IReadOnlyList<Popup> Popups
        {
            get { lock (_popups) return _popups.ToArray(); }
        }

        public static IVisualElementRenderer GetRenderer(VisualElement bindable) => (IVisualElementRenderer)bindable.GetValue(RendererProperty);

        public static void SetRenderer(VisualElement bindable, IVisualElementRenderer value) => bindable.SetValue(RendererProperty, value);

        /// <summary>
        /// The back key: it closes the top popup (pressing its cancel button); else the top modal page
        /// gets it and, if that page doesn't take it, is closed; else the main page gets it.
        /// </summary>
        public bool SendBackButtonPressed()
        {
            var popup = Popups.LastOrDefault();
            if (popup != null)
            {
                popup.Press(popup.CancelButton);
                return true;
            }
            var modal = ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed()) modal.Navigation.PopModalAsync();
                return true;
            }
            return Page?.SendBackButtonPressed() ?? false;
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            _idle.Disposed = true;
            if (Current == this) Current = null;
        }

        private void Open(Popup popup)
        {
            popup.Closed += () =>
            {
                lock (_popups) _popups.Remove(popup);
            };
            lock (_popups) _popups.Add(popup);
        }

        /// <summary>The pages on screen, from the top root page down through the containers to the page shown.</summary>
        public List<Page> ShownPages()
        {
            var pages = new List<Page>();
            for (var page = TopPage; page != null && !pages.Contains(page);)
            {
                pages.Add(page);
                page = page switch
                {
                    NavigationPage navigation => navigation.CurrentPage,
                    TabbedPage tabbed => tabbed.CurrentPage,
                    CarouselPage carousel => carousel.CurrentPage,
                    FlyoutPage flyout => flyout.IsPresented ? flyout.Flyout : flyout.Detail,
                    _ => null,
                };
            }
            return pages;
        }

        private void Update()
        {
            // Every element of a page on the phone has a native view: it is "platform enabled".
            var size = Device.Info.ScaledScreenSize;
            foreach (var root in Enumerable.Prepend(ModalStack, Page).Where(r => r != null))
            {
                foreach (var element in Enumerable.Prepend(((IElementController)root).Descendants(), root).OfType<VisualElement>())
                {
                    if (!element.IsPlatformEnabled) element.IsPlatformEnabled = true;
                    if (element is ScrollView scroll && scroll.GetValue(RendererSetUpProperty) == null) Scrolls(scroll);
                    if (element is DatePicker picker && picker.GetValue(RendererSetUpProperty) == null) DateDialog(picker);
                    if (element is InputView input && input.GetValue(RendererSetUpProperty) == null) TakesFocus(input);
                }
                if (root.Bounds.Size != size) root.Layout(new Rectangle(Point.Zero, size));
            }

            var shown = ShownPages();
            foreach (var gone in _shown.Except(shown).Reverse()) gone.SendDisappearing();
            foreach (var come in shown.Except(_shown)) come.SendAppearing();
            _shown = shown;
        }

        /// <summary>Set on a view once what its renderer does (below) is set up for it.</summary>
        private static readonly BindableProperty RendererSetUpProperty = BindableProperty.CreateAttached("RendererSetUp", typeof(object), typeof(Platform), null);

        /// <summary>As the scroll view's renderer: a requested scroll moves to its position at once and reports it finished.</summary>
        private static void Scrolls(ScrollView scroll)
        {
            scroll.SetValue(RendererSetUpProperty, scroll);
            var controller = (IScrollViewController)scroll;
            controller.ScrollToRequested += (_, e) =>
            {
                var target = e.Mode == ScrollToMode.Element && e.Element is VisualElement element
                    ? controller.GetScrollPositionForElement(element, e.Position) : new Point(e.ScrollX, e.ScrollY);
                controller.SetScrolledPosition(Math.Max(0, target.X), Math.Max(0, target.Y));
                controller.SendScrollFinished();
            };
        }

        /// <summary>As the entry's and editor's renderers: a focus request from code focuses the field, Unfocus unfocuses it.</summary>
        private static void TakesFocus(InputView input)
        {
            input.SetValue(RendererSetUpProperty, input);
            input.FocusChangeRequested += (_, e) =>
            {
                e.Result = true;
                if (e.Focus != input.IsFocused) ((IElementController)input).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, e.Focus);
            };
        }

        /// <summary>
        /// As the date picker's renderer: focusing the picker opens the phone's date dialog; OK sets the
        /// picker's date, and either button closes it and leaves the picker unfocused.
        /// </summary>
        private void DateDialog(DatePicker picker)
        {
            picker.SetValue(RendererSetUpProperty, picker);
            var controller = (IElementController)picker;
            picker.FocusChangeRequested += (_, e) =>
            {
                e.Result = true;
                if (!e.Focus || picker.IsFocused) return;
                controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                Popup popup = null;
                popup = new Popup(PopupKind.Date, null, null, new[] { "OK", "Cancel" }, "Cancel", b =>
                {
                    if (b == "OK" && DateTime.TryParse(popup.Text, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date))
                        picker.Date = date.Date < picker.MinimumDate ? picker.MinimumDate : date.Date > picker.MaximumDate ? picker.MaximumDate : date.Date;
                    controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                })
                {
                    Placeholder = "Date",
                    Text = picker.Date.ToString("yyyy-MM-dd"),
                };
                Open(popup);
            };
        }

        private sealed class IdleHandler : MessageQueue.IIdleHandler
        {
            private readonly Platform _platform;

            public IdleHandler(Platform platform) => _platform = platform;

            public bool Disposed { get; set; }

            public bool QueueIdle()
            {
                if (Disposed) return false;
                _platform.Update();
                return true;
            }
        }
    }
}
