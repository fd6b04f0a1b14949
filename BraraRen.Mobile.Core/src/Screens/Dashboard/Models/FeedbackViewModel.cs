/*
 * Runs a multi-step feedback flow as a small state machine on Mode, where the yes and no commands
 * move between an initial prompt, a store review prompt, a feedback prompt and a text-gathering
 * step, ending in Done. The flow reports how it ended to the user service as "submitted",
 * "dismissed" or "cancelled", and the yes path through the review prompt also opens the platform
 * store review. SubmitFeedback is the only path that sends the typed message and the contact
 * choice, and it holds IsBusy for the length of the call. The background reports are started
 * without awaiting, and Mode moves to Done right after each one starts.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.User;
using BraraRen.DTO.User;
using NodaTime;
using ReactiveMarbles.Core;
using ReactiveUI;
using Serilog;
using Xamarin.Forms;
using Plugin.StoreReview;

namespace BraraRen.Mobile.Core.Screens.Dashboard.Models;

public class FeedbackViewModel : RxObject
{
    private readonly ILogger _logger;
    private readonly IMobileDialogService _dialogService;
    private readonly IUserService _userService;
    
    private FeedbackMode _mode;
    private bool _isBusy;
    private string _feedbackMessage;
    /// <summary>
    /// Starts as true, so feedback is sent as contactable unless the user turns this off.
    /// </summary>
    private bool _isContactable = true;
    
    /// <summary>
    /// Taken from the caller rather than created here, so its lifetime belongs to the parent.
    /// </summary>
    public CompositeDisposable Disposables { get; }
    
    public ReactiveCommand<Unit, Unit> PromptYesResponseCommand { get; set; }
    
    public ReactiveCommand<Unit, Unit> PromptNoResponseCommand { get; set; }
    
    public ReactiveCommand<Unit, Unit> CancelCommand { get; set; }
    
    public ReactiveCommand<Unit, Unit> SubmitFeedbackCommand { get; set; }
    
    public FeedbackMode Mode
    {
        get => _mode;
        set => RaiseAndSetIfChanged(ref _mode, value);
    }
    
    public bool IsBusy
    {
        get => _isBusy;
        set => RaiseAndSetIfChanged(ref _isBusy, value);
    }
    
    public string FeedbackMessage
    {
        get => _feedbackMessage;
        set => RaiseAndSetIfChanged(ref _feedbackMessage, value);
    }
    
    public bool IsContactable
    {
        get => _isContactable;
        set => RaiseAndSetIfChanged(ref _isContactable, value);
    }

    public FeedbackViewModel(
        Lazy<ILogger> loggerFactory,
        IMobileDialogService dialogService,
        IUserService userService,
        CompositeDisposable parentDisposables)
    {
        _logger = loggerFactory.Value.ForContext(GetType());
        _dialogService = dialogService;
        _userService = userService;
        
        Disposables = parentDisposables;
        
        PromptYesResponseCommand = ReactiveCommand.Create(PromptYesResponse);
        PromptNoResponseCommand = ReactiveCommand.Create(PromptNoResponse);
        CancelCommand = ReactiveCommand.Create(Cancel);
        SubmitFeedbackCommand = ReactiveCommand.CreateFromTask(SubmitFeedback);
    }

    /// <summary>
    /// Mode becomes Done only after the request succeeds; on failure the user gets an alert and
    /// Mode stays the same, so they can send again, and finally clears IsBusy on both paths.
    /// </summary>
    private async Task SubmitFeedback()
    {
        try
        {
            IsBusy = true;
            
            // Submit the feedback message
            await _userService.SetFeedback(new SetFeedbackRequestDTO
            {
                Action = "submitted",
                Feedback = new FeedbackDTO
                {
                    CanContact = IsContactable,
                    Comments = FeedbackMessage,
                }
            });
            
            Mode = FeedbackMode.Done;
        }
        catch (Exception e)
        {
            await _dialogService.DisplayNativeAlertAsync(
                "Error",
                "Failed to submit feedback",
                "OK");

            _logger.Error(e, "Failed to submit feedback");
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// The "cancelled" report is not awaited, so the flow closes at once even if the call is slow
    /// or fails.
    /// </summary>
    private void Cancel()
    {
        SetFeedbackCanceled().FireAndForgetSafeAsync();
        Mode = FeedbackMode.Done;
    }
    
    /// <summary>
    /// Yes moves forward: InitialPrompt to ReviewPrompt, ReviewPrompt to Done plus the store
    /// review, FeedbackPrompt to FeedbackGather, and FeedbackGather to Done without sending any
    /// text; any other mode, such as Done, is left as it is.
    /// </summary>
    private void PromptYesResponse()
    {
        switch (Mode)
        {
            case FeedbackMode.InitialPrompt:
                // Next show the system Play store review prompt
                Mode = FeedbackMode.ReviewPrompt;
                break;
            case FeedbackMode.ReviewPrompt:
                // Finish the app review flow
                Mode = FeedbackMode.Done;
                // Mode is set to Done before this call, so the flow closes even if the review
                // request throws; that error is caught and logged inside.
                TriggerSystemAppReview();
                break;
            case FeedbackMode.FeedbackPrompt:
                Mode = FeedbackMode.FeedbackGather;
                break;
            case FeedbackMode.FeedbackGather:
                Mode = FeedbackMode.Done;
                break;
        }
    }
    
    /// <summary>
    /// No from either of the first two prompts leads to FeedbackPrompt, so a user who declines a
    /// review is still asked for feedback; only from FeedbackPrompt or FeedbackGather does it
    /// record "dismissed" and end.
    /// </summary>
    private void PromptNoResponse()
    {
        switch (Mode)
        {
            case FeedbackMode.InitialPrompt:
                Mode = FeedbackMode.FeedbackPrompt;
                break;
            case FeedbackMode.ReviewPrompt:
                Mode = FeedbackMode.FeedbackPrompt;
                break;
            case FeedbackMode.FeedbackPrompt:
            case FeedbackMode.FeedbackGather:
                SetFeedbackDismissed().FireAndForgetSafeAsync();
                Mode = FeedbackMode.Done;
                break;
        }
    }
    
    /// <summary>
    /// Failures are logged here and not rethrown, so the caller that does not await this task gets
    /// no exception from it.
    /// </summary>
    private async Task SetFeedbackDismissed()
    {
        try
        {
            await _userService.SetFeedback(new SetFeedbackRequestDTO
            {
                Action = "dismissed",
            });
        }
        catch (Exception e)
        {
            _logger.Error(e, "Failed to set feedback dismissed");
        }
    }
    
    private async Task SetFeedbackCanceled()
    {
        try
        {
            await _userService.SetFeedback(new SetFeedbackRequestDTO
            {
                Action = "cancelled",
            });
        }
        catch (Exception e)
        {
            _logger.Error(e, "Failed to set feedback cancelled");
        }
    }

    /// <summary>
    /// Records "submitted" with no feedback body; the task is not awaited, so the try only catches
    /// errors thrown while starting that call or from RequestReview.
    /// </summary>
    private void TriggerSystemAppReview()
    {
        try
        {
            // Fire and forget
            _userService.SetFeedback(new SetFeedbackRequestDTO
            {
                Action = "submitted",
            }).FireAndForgetSafeAsync();
            
            // Prompt the user for the review now
            CrossStoreReview.Current.RequestReview(App.IsDevelopmentBuild);
        }
        catch (Exception e)
        {
            _logger.Error(e, "Failed to trigger system app review");
        }
    }
}
