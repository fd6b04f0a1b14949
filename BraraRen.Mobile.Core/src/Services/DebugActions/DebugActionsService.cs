/*
 * Supplies the mobile side of the debug-action flow by overriding hooks of `DebugActionService`.
 * It detects the debug gesture from a header on the visible pages. It gathers local actions by
 * walking up the element tree from an input and asking each binding context for actions. It offers
 * the actions in a native action sheet and shows outcomes as toasts. `HandleContinueWiths` takes
 * the same shape of context set that `CollectLocalActions` builds and reinitializes view models
 * found there. Local collection, choosing and gesture detection all return nothing unless
 * `App.IsDevelopmentBuild` is true.
 */
using DebugActions.ApiClient;
using DebugActions.Client;
using DebugActions.DTO.Debug;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Core.DebugContent;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace BraraRen.Mobile.Core.Services.DebugActions
{
    public class DebugActionsService : DebugActionService
    {
        private readonly Lazy<ILogger> _loggerFactory;
        private readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;
        protected ILogger Logger => _loggerFactory.Value;
        protected IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;

        /// <summary>
        /// The debug API is taken from its factory immediately for the base class, while the logger
        /// and dialog service stay lazy.
        /// </summary>
        public DebugActionsService(IRefitApiFactory<IAuthenticatedDebugActionsApi> debugApiFactory, Lazy<ILogger> loggerFactory, Lazy<IMobileDialogService> mobileDialogServiceFactory) : base(debugApiFactory.Api)
        {
            _loggerFactory = loggerFactory;
            _mobileDialogServiceFactory = mobileDialogServiceFactory;
        }

        /// <summary>
        /// On development builds, the debug display that a logo tap turns on in a MagicDebugHeader
        /// counts as the gesture while a header on one of the open pages shows it. Using the
        /// gesture hides that display again, so the next ask gets the screen's normal menu.
        /// </summary>
        public override async Task<bool> IsDebugActionGestureTriggered()
        {
            var main = Xamarin.Forms.Application.Current?.MainPage;
            if (!App.IsDevelopmentBuild || main == null)
                return false;
            // The main page and every modal page are searched, so a header inside a modal also
            // counts.
            var header = new[] { main }.Concat(main.Navigation.ModalStack)
                .SelectMany(page => page.Descendants()).OfType<MagicDebugHeader>().FirstOrDefault(x => x.IsDisplayingDebugButtons);
            if (header == null)
                return false;
            await header.ToggleDebugDisplay();
            return true;
        }

        protected override async Task<(HashSet<(object Object, string Identifier)> Contexts, List<LocalDebugActionDTO> Actions)> CollectLocalActions(object input)
        {
            // Element names differ from the return type, but tuples convert by position, so the
            // set can be returned as is.
            var contexts = new HashSet<(object contextObject, string contextName)>();

            //local actions are only available on dev builds
            if (!App.IsDevelopmentBuild)
                return default;

            // Collect all local debug actions
            
            var allActions = new List<LocalDebugActionDTO>();

            if (input != null)
            {
                // A non-element input is recorded as a context under its type name; an element
                // input is added by the loop below instead, together with its ancestors.
                if (input is not Element element)
                    contexts.Add((input, input.GetType().Name));
            }

            var parent = input as Element;
            // Walks from the input up through each `Parent` to the root, recording every element
            // as a context and collecting actions from any binding context that exposes them.
            while (parent != null)
            {
                contexts.Add((parent, parent.GetType().Name));

                if (parent.BindingContext is IExposeDebugActions exposeDebug)
                {
                    // Each action's title doubles as its identifier, and `Perform` wraps
                    // `CoreAction` so it yields `Unit`.
                    var contextActions = from x in (await exposeDebug.GetDebugActions())
                                         select new LocalDebugActionDTO()
                                         {
                                             Title = x.Title,
                                             ActionIdentifier = x.Title,
                                             Perform = async () =>
                                             {
                                                 await x.CoreAction();
                                                 return Unit.Default;
                                             },
                                             ProviderIdentifier = "local",
                                         };

                    allActions.AddRange(contextActions);

                    parent = parent.Parent;
                }
                else
                {
                    parent = parent.Parent;
                }
            }

            // Duplicates by title keep the first one met. Because the walk starts at the input, a
            // child view and its page both offering "Reset" resolve to the child's action.
            return (contexts, allActions.GroupBy(x => x.ActionIdentifier).Select(x => x.First()).ToList());
        }

        protected override async Task<LocalDebugActionDTO> ChooseAction(List<LocalDebugActionDTO> options, bool missingRemoteActions)
        {
            if (!App.IsDevelopmentBuild)
                return null;

            // The completion source turns the action sheet's button callbacks into an awaitable
            // result.
            TaskCompletionSource<LocalDebugActionDTO> tcs = new TaskCompletionSource<LocalDebugActionDTO>();

            // Each button passes its own action as the callback parameter, and the cancel button
            // completes the task with null.
            await MobileDialogService.DisplayNativeActionSheetAsync("debug actions", options.Select(x => Prism.Services.ActionSheetButton.CreateButton(x.Title, c => tcs.SetResult(c), x))
                                                                    .Concat(new[] { Prism.Services.ActionSheetButton.CreateCancelButton("cancel", () => tcs.SetResult(null)) }).ToArray());

            // The chosen action arrives only when a button callback sets the result, not when the
            // display call returns.
            return await tcs.Task;
        }

        protected override async Task HandleContinueWiths(DebugActionOutcomeDTO outcome, HashSet<(object, string)> contexts)
        {
            foreach (var continueWith in outcome.ContinueWith)
            {
                Func<Task> handleContinue;

                // Any identifier other than "InitViewModel" is only logged as unhandled.
                if (continueWith == "InitViewModel")
                {
                    handleContinue = async () =>
                    {
                        foreach ((object contextObject, _) in contexts)
                        {
                            // A context can yield a view model in two ways: through an element's
                            // binding context, or by being a view model itself. Both are
                            // initialized with a null parameter.
                            if (contextObject is Element e && e.BindingContext is ViewModelBase baseViewModel0)
                                await baseViewModel0.InitializeAsync(null);

                            if (contextObject is ViewModelBase baseViewModel1)
                                await baseViewModel1.InitializeAsync(null);
                        }
                    };
                }
                else
                {
                    handleContinue = async () =>
                    {
                        Logger.Error("No action to handle ContinueWith {ContinueWithIdentifier}", continueWith);
                    };
                }

                // Each continuation is guarded on its own, so one failure is logged and the
                // remaining identifiers are still processed.
                try
                {
                    await handleContinue();
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occurred when handling debug ContinueWith {ContinueWithIdentifier}", continueWith);
                }
            }
        }

        protected override async Task DisplayActionOutcome(LocalDebugActionDTO action, object outcome)
        {
            //simple action outcome
            if (outcome is not InvokeDebugActionResponseDTO outcomeAsResponse)
            {
                // Outcomes that are not an invoke response are shown as JSON, or as "null" when
                // there is no outcome.
                await DisplayAlert("Outcome", outcome?.ToJson() ?? "null");
                return;
            }

            if (outcome is DebugActionOutcomeDTO { Message: null, Payload: null })
                return;

            // Payload JSON is preferred as the body. With a payload, the message becomes the
            // title; without one, the title is "Outcome" and the message is the body.
            var alertMessage = outcomeAsResponse.Outcome.Payload?.ToJson() ?? outcomeAsResponse.Outcome.Message;

            string title = outcomeAsResponse.Outcome.Payload != null ? outcomeAsResponse.Outcome.Message : "Outcome";

            await DisplayAlert(title, alertMessage);
        }

        protected override async Task DisplayAlert(string title, string message)
        {
            var page = Prism.Common.PageUtilities.GetCurrentPage(Xamarin.Forms.Application.Current.MainPage);

            // Shown as a toast on the page Prism reports as current: semi-transparent black with
            // 12-point semibold white text.
            await page.DisplayToastAsync(new ToastOptions { CornerRadius = 10, BackgroundColor = Color.Black.MultiplyAlpha(0.5), MessageOptions = new MessageOptions { Font = Font.OfSize("Semibold", 12), Foreground = Color.White, Message = message } });
        }

        protected override void LogError(Exception ex, string message)
        {
            // The message goes in as a structured property, so it can be searched separately from
            // the exception.
            Logger.Error(ex, "Debug action error: {Message}", message);
        }
    }
}
