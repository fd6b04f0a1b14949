/*
 * View model for a popup that collects, saves or removes a customer's NDSS registration number.
 * The constructor fills Input with the customer's existing number and subscribes to Input, so each
 * value is validated and drives ValidationMessage and CanContinue. The Continue, Cancel and Remove
 * commands call the NDSS service where needed, record an outcome in the single Result task, await
 * the host-assigned Dismiss delegate and then dispose the validation subscription. Result keeps
 * only the first outcome. Configuration.SetResult decides whether Continue completes Result before
 * the popup closes or only after the first-setup alert.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using AiForms.Dialogs.Abstractions;
using BraraRen.DTO.Ndss;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Services.Ndss;
using ReactiveUI;

namespace BraraRen.Mobile.Core.Services.Core.Dialog.Dialogs.Ndss;

public class NdssDialogViewModel : ReactiveMarbles.Core.RxObject,
    IRegisterAsSelf
{
    /// <summary>
    /// Despite its name, this field lazily holds the INdssService that NdssService exposes.
    /// </summary>
    private readonly Lazy<INdssService> _medicationService;
    private readonly Lazy<User.IUserService> _userService;

    public INdssService NdssService => _medicationService.Value;

    private readonly Lazy<IMobileDialogService> _mobileDialogService;

    public User.IUserService UserService => _userService.Value;
    public IMobileDialogService MobileDialogService => _mobileDialogService.Value;

    public string Title { get; } = "NDSS registration number";
    public string Content { get; } = "To order NDSS items, you’ll need to provide your NDSS registration number. You’ll also be able to add NDSS items in myMeds section to make it easier to reorder NDSS items.";
    public string Footer { get; } = "I consent to my Pharmacy using my NDSS registration number to process orders containing NDSS subsidised products.";

    /// <summary>
    /// Completes with the first outcome passed to SetResult, so awaiting hosts learn how the dialog
    /// ended.
    /// </summary>
    public System.Threading.Tasks.Task<NdssDialogOutcome> Result => _resultCompletionSource.Task;

    /// <summary>
    /// The same task as Result, typed without the outcome, for callers that only need to know the
    /// dialog finished.
    /// </summary>
    public System.Threading.Tasks.Task Completed => Result;

    public NdssDialogConfiguration Configuration { get; }
        
    public ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> CancelCommand { get; }
    public ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> RemoveCommand { get; }
    public ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ContinueCommand { get; }

    /// <summary>
    /// The host assigns this to close the popup. Every command awaits it, so it must be set before
    /// any command runs, or the call throws.
    /// </summary>
    public System.Func<System.Threading.Tasks.Task> Dismiss { get; set; }

    private string _input;
    private string _patientName;
    private bool _canContinue;
    private string _validationMessage;

    public string Input
    {
        get => _input;
        set => this.RaiseAndSetIfChanged(ref _input, value);
    }

    public string PatientName
    {
        get => _patientName;
        set => this.RaiseAndSetIfChanged(ref _patientName, value);
    }

    public bool CanContinue
    {
        get => _canContinue;
        set => this.RaiseAndSetIfChanged(ref _canContinue, value);
    }

    public string ValidationMessage
    {
        get => _validationMessage;
        set => this.RaiseAndSetIfChanged(ref _validationMessage, value);
    }

    /// <summary>
    /// Holds the Input validation subscription, which the private Dispose releases once a command
    /// finishes.
    /// </summary>
    public System.Reactive.Disposables.CompositeDisposable Disposables { get; } = new();
    private readonly System.Threading.Tasks.TaskCompletionSource<NdssDialogOutcome> _resultCompletionSource = new();

    public NdssDialogViewModel(
        NdssDialogConfiguration config,
        Lazy<INdssService> medicationService,
        Lazy<IMobileDialogService> mobileDialogService,
        Lazy<User.IUserService> userService
    )
    {
        _medicationService = medicationService;
        _mobileDialogService = mobileDialogService;
        _userService = userService;
            
        Configuration = config;

        // A customer without a number starts with an empty field. That validates as Indeterminate,
        // so no message shows and Continue stays disabled.
        Input = config.ExistingNdssNumber ?? String.Empty;
            
        // The explicit Func<CancellationToken, Task> picks the CreateFromTask overload that passes
        // the command's cancellation token into the method.
        CancelCommand = ReactiveCommand.CreateFromTask(new Func<CancellationToken, Task>(Cancel));
        CancelCommand.WithGlobalExceptionHandler();

        ContinueCommand = ReactiveCommand.CreateFromTask(new Func<CancellationToken, Task>(Continue));
        ContinueCommand.WithGlobalExceptionHandler();

        RemoveCommand = ReactiveCommand.CreateFromTask(new Func<CancellationToken, Task>(Remove));
        RemoveCommand.WithGlobalExceptionHandler();

        // WhenAnyValue emits the initial Input and then every change. Only Failed shows a message
        // and only Passed enables Continue, so Indeterminate clears both.
        this.WhenAnyValue(x => x.Input)
            .Select(ValidateNdssNumber)
            .Subscribe(state => 
                {
                    ValidationMessage = state.State == ValidationState.Failed ? state.Message : "";
                    CanContinue = state.State == ValidationState.Passed;
                })
            .DisposeWith(Disposables);
    }

    /// <summary>
    /// Examples: "12a" fails with "Numbers only", "1234" fails with "Minimum of five digits" and
    /// "12345" passes. Spaces count as non-digits, and no upper length is checked.
    /// </summary>
    private ValidationOutcome ValidateNdssNumber(string x)
    {
        // Null or empty input is neither valid nor invalid, so an untouched field shows no error.
        if (x is null or "") return new(ValidationState.Indeterminate, null);

        if (x.Any(c => !char.IsDigit(c)))
            return new(ValidationState.Failed, "Numbers only");

        if (x.Length < 5)
            return new(ValidationState.Failed, "Minimum of five digits");

        return new(ValidationState.Passed, null);
    }

    private void SetResult(NdssDialogOutcome outcome)
    {
        // TrySetResult keeps the first outcome, so later calls such as SetCancelled after a
        // finished command have no effect.
        _resultCompletionSource.TrySetResult(outcome);
    }

    /// <summary>
    /// Lets callers outside the commands record a cancel. It does nothing if an outcome is already
    /// set.
    /// </summary>
    public void SetCancelled() => SetResult(NdssDialogOutcome.Cancel);

    private async Task Continue(CancellationToken canceller = default)
    {
        // The command was created without a canExecute observable, so this check stops a save
        // while Input is invalid.
        if (!CanContinue)
        {
            return;
        }

        // The number is saved first and the user profile is refreshed after it, so the profile
        // already shows the new number when the outcome is reported.
        await NdssService.SetNdssNumber(
            new SetNdssNumberRequestDTO
            {
                CustomerId = Configuration.Customer.CustomerId,
                NdssNumber = Input
            },
            canceller);

        await UserService.FetchUserProfile(false, canceller);

        // With BeforePrompt, the caller resumes as soon as the profile refresh finishes, before the
        // popup closes and before the confirmation alert.
        if (Configuration.SetResult == NdssSetResult.BeforePrompt)
        {
            SetResult(NdssDialogOutcome.Continue);
        }
            
        await Dismiss();

        // The confirmation alert appears only when the customer had no number (null, empty or
        // whitespace) before this save.
        if (string.IsNullOrWhiteSpace(Configuration.ExistingNdssNumber))
        {
            await MobileDialogService.DisplayNativeAlertAsync(
                "NDSS ordering is set up",
                "Your NDSS registration number is now saved to your profile.\r\n\r\nYou can now add NDSS items to myOrder and save them in myMeds",
                "Ok");
        }

        // With AfterPrompt, the caller resumes only after the popup has closed and any first-setup
        // alert has been acknowledged.
        if (Configuration.SetResult == NdssSetResult.AfterPrompt)
        {
            SetResult(NdssDialogOutcome.Continue);
        }

        // This ends the Input subscription, so later Input changes no longer update
        // ValidationMessage or CanContinue.
        Dispose();
    }

    private async Task Cancel(CancellationToken canceller = default)
    {
        // The outcome is set before dismissing, so an awaiting caller can resume while the popup
        // is still closing.
        SetResult(NdssDialogOutcome.Cancel);
            
        await Dismiss();
        Dispose();
    }

    private async Task Remove(CancellationToken canceller = default)
    {
        var response = await MobileDialogService.DisplayNativeAlertAsync(
            "Remove NDSS registration number",
            "Once you remove your NDSS registration number, your NDSS list will be removed from myMeds.",
            "Remove it",
            "Cancel");

        // If the user declines the confirmation, the dialog stays open, Result stays unset and the
        // subscription stays active.
        if (!response)
        {
            return;
        }
        // Unlike Continue, no user profile refresh follows the removal.
        await NdssService.SetNdssNumber(
            new SetNdssNumberRequestDTO
            {
                CustomerId = Configuration.Customer.CustomerId,
                NdssNumber = null
            }, canceller);
            
        SetResult(NdssDialogOutcome.Remove);
            
        await Dismiss();
        Dispose();
    }

    private void Dispose()
    {
        Disposables.Dispose();
    }

    /// <summary>
    /// Joins given name and surname with one space. A null part becomes empty text, which leaves a
    /// leading or trailing space.
    /// </summary>
    public string InputTitle => Configuration.Customer.GivenName + " " + Configuration.Customer.Surname;

    /// <summary>
    /// True whenever a number is present, even a whitespace-only one; Continue's first-setup check
    /// uses IsNullOrWhiteSpace instead.
    /// </summary>
    public bool IsUpdate => Configuration.ExistingNdssNumber is not null;
}

/// <summary>
/// Settings for NdssDialogViewModel: the customer being edited and the point at which Continue
/// completes Result.
/// </summary>
public class NdssDialogConfiguration
{
    public BraraRen.DTO.Shared.CustomerStubDTO Customer { get; set; }
    /// <summary>
    /// Read live from Customer, so Customer must be set before this is read, or it throws
    /// NullReferenceException.
    /// </summary>
    public string ExistingNdssNumber => Customer.NdssNumber;
    public NdssSetResult SetResult { get; set; }
}
