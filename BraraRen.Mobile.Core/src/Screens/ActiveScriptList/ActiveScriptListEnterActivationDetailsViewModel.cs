/*
 * Drives a form that collects a given name, surname, date of birth and activation code to connect
 * a My Script List, then submits them. Each editable field feeds a reactive pipeline that sets the
 * state of its own validation rule. The four rule states combine into CanActivate, which is true
 * only when every rule has Passed. InitializeAsync prefills the fields from a summary item passed
 * in the navigation parameters. SubmitCommand runs Submit, which sends the activation request,
 * refreshes list data on success, closes the modal page and shows an information sheet, or shows
 * an alert on any failure.
 */
using AiForms.Dialogs;
using CustomerApi.Shared.DTO.ActiveScriptList;
using BraraRen.DTO.ActiveScriptList;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Screens.Abstractions.Dialog.ActionSheet;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.ActiveScriptList;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using Serilog;
using System;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using BraraRen.Mobile.Core.Screens.Abstractions.Markers;
using NodaTime;
using System.Threading;
using BraraRen.Mobile.Core.Extensions;
using System.Reactive.Linq;
using Sentry;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList
{
    public class ActiveScriptListEnterActivationDetailsViewModel : ViewModelBase, IHaveDateOfBirthWithValidation
    {
        /// <summary>
        /// Both services are resolved only on first use through the MobileDialogService and
        /// ActiveScriptListService properties below.
        /// </summary>
        private readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;
        private readonly Lazy<IActiveScriptListService> _activeScriptListServiceFactory;

        /// <summary>
        /// Set from the navigation parameters and may be null, in which case the request is sent
        /// with a null ForCustomerId.
        /// </summary>
        private CustomerAslSummaryItemDTO _summaryItem;
        private string _givenName;
        private string _surname;
        private LocalDate? _dateOfBirth;
        private string _activationCode;
        /// <summary>
        /// Written only by the combined validation subscription in the constructor.
        /// </summary>
        private bool _canActivate;
        private bool _isUpdating;

        protected IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;
        protected IActiveScriptListService ActiveScriptListService => _activeScriptListServiceFactory.Value;

        public CustomerAslSummaryItemDTO SummaryItem
        {
            get => _summaryItem;
            set => this.RaiseAndSetIfChanged(ref _summaryItem, value);
        }

        public string GivenName
        {
            get => _givenName;
            set => this.RaiseAndSetIfChanged(ref _givenName, value);
        }

        public string Surname
        {
            get => _surname;
            set => this.RaiseAndSetIfChanged(ref _surname, value);
        }
        public LocalDate? DateOfBirth
        {
            get => _dateOfBirth;
            set => this.RaiseAndSetIfChanged(ref _dateOfBirth, value);
        }

        public string ActivationCode
        {
            get => _activationCode;
            set => this.RaiseAndSetIfChanged(ref _activationCode, value);
        }

        public bool CanActivate
        {
            get => _canActivate;
            set => this.RaiseAndSetIfChanged(ref _canActivate, value);
        }

        public bool IsUpdating
        {
            get => _isUpdating;
            set => this.RaiseAndSetIfChanged(ref _isUpdating, value);
        }

        public ReactiveCommand<Unit, Unit> SubmitCommand { get; set; }

        #region Validators

        /// <summary>
        /// The name and activation code rules keep their initial state until non-blank text is
        /// first entered, so CanActivate stays false on a fresh form until all three have been
        /// filled in.
        /// </summary>
        public ValidationRule GivenNameValidation = new ValidationRule { Description = "Given name should contain at least two characters" };

        public ValidationRule SurnameNameValidation = new ValidationRule { Description = @"Surname should contain at least two characters" };

        public ValidationRule DateOfBirthValidation { get; set; } = new ValidationRule { Description = "Date of birth does not appear valid" };

        // Expression to match 3 word characters, a dash, then 3-4 word characters
        private Lazy<Regex> _activationCodeValidator = new Lazy<Regex>(() => new Regex(@"^[\w]{3}[-]{1}[\w]{3,4}$", RegexOptions.Compiled));
        /// <summary>
        /// Examples against the pattern above: "ABC-123" and "A1_-12B3" match; "AB-123", "ABC123"
        /// and "ABC-12345" fail. Input is not trimmed, so a leading or trailing space fails.
        /// </summary>
        public ValidationRule ActivationCodeValidation { get; set; } = new ValidationRule { Description = "Activation code should follow the format XXX-XXX or XXX-XXXX" };

        #endregion

        public ActiveScriptListEnterActivationDetailsViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IMobileDialogService> mobileDialogServiceFactory,
            Lazy<IActiveScriptListService> activeScriptListServiceFactory)
            : base(loggerFactory, navigationServiceFactory)
        {
            _mobileDialogServiceFactory = mobileDialogServiceFactory;
            _activeScriptListServiceFactory = activeScriptListServiceFactory;

            // Applied only to failing results; passing results use TimeSpan.Zero.
            var grace = TimeSpan.FromSeconds(0.2);

            // Empty or whitespace input before the first entry is skipped; after that, clearing
            // the field fails. A failing result is held back by the 0.2 s grace so the
            // error does not flash while the user types; a passing result is applied at once.
            this.WhenAnyValue(x => x.GivenName)
                .SkipWhile(string.IsNullOrWhiteSpace)
                .Select(x => string.IsNullOrWhiteSpace(x) || x.Length < 2)
                .ThrottleToUI<bool>(x => x ? grace : TimeSpan.Zero)
                .Subscribe(x => GivenNameValidation.State = x ? ValidationState.Failed : ValidationState.Passed);

            // Same rule as the given name: after first non-blank entry, "J" or blank fails and
            // "Jo" passes.
            this.WhenAnyValue(x => x.Surname)
                .SkipWhile(string.IsNullOrWhiteSpace)
                .Select(x => string.IsNullOrWhiteSpace(x) || x.Length < 2)
                .ThrottleToUI<bool>(x => x ? grace : TimeSpan.Zero)
                .Subscribe(x => SurnameNameValidation.State = x ? ValidationState.Failed : ValidationState.Passed);

            // There is no SkipWhile here, so the initial null value yields Passed straight away. A
            // date later than today fails, while today or any earlier date passes.
            this.WhenAnyValue(x => x.DateOfBirth)
                .Select(x => x.HasValue ? x > LocalDate.FromDateTime(DateTime.Today) : false)
                .ThrottleToUI<bool>(x => TimeSpan.Zero)
                .Subscribe(x => DateOfBirthValidation.State = x ? ValidationState.Failed : ValidationState.Passed);

            // Blank input is only skipped before the first non-blank value; afterwards blank fails
            // as well as any text the regex rejects.
            this.WhenAnyValue(x => x.ActivationCode)
                .SkipWhile(string.IsNullOrWhiteSpace)
                .Select(x => string.IsNullOrWhiteSpace(x) || !_activationCodeValidator.Value.IsMatch(x))
                .ThrottleToUI<bool>(x => x ? grace : TimeSpan.Zero)
                .Subscribe(x => ActivationCodeValidation.State = x ? ValidationState.Failed : ValidationState.Passed);

            // Combines the latest state of all four rules into CanActivate. Updates are posted to
            // the synchronization context that is current when the constructor runs.
            this.WhenAnyValue(x => x.GivenNameValidation.State,
                            x => x.SurnameNameValidation.State,
                            x => x.ActivationCodeValidation.State,
                            x => x.DateOfBirthValidation.State,
                            (v1, v2, v3, v4) => v1 == ValidationState.Passed && v2 == ValidationState.Passed && v3 == ValidationState.Passed && v4 == ValidationState.Passed)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x => CanActivate = x);


            SubmitCommand = CreateCommand(Submit);


        }


        /// <summary>
        /// Fields are prefilled from any earlier activation data. Missing text defaults to "",
        /// which the validators skip until something is typed, and a missing date leaves
        /// DateOfBirth null, which passes its check.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // The base initialisation completes before the fields are filled from the parameters.
            await base.InitializeAsync(parameters);

            // The parameter key is the type name string "CustomerAslSummaryItemDTO".
            SummaryItem = parameters.GetValue<CustomerAslSummaryItemDTO>(nameof(CustomerAslSummaryItemDTO));
            GivenName = SummaryItem?.ActivationData?.GivenName ?? "";
            Surname = SummaryItem?.ActivationData?.Surname ?? "";
            DateOfBirth = SummaryItem?.ActivationData?.DateOfBirth;
            ActivationCode = SummaryItem?.ActivationData?.ActivationCode ?? "";
        }

        /// <summary>
        /// Every path hides the loading indicator: after a successful activation and refresh, or in
        /// the catch block.
        /// </summary>
        private async Task Submit(CancellationToken arg)
        {
            Loading.Instance.Show("Activating MySL...");

            try
            {
                // The current field values are sent as typed; this method does not re-run the
                // validation.
                var activationResponse = await ActiveScriptListService.ActivateAsl(new ActivateAslRequestDTO
                {
                    ForCustomerId = SummaryItem?.ForCustomerId, //pass forcustomerId
                    ActivationData = new ActiveScriptListActivationDataDTO
                    {
                        GivenName = GivenName,
                        Surname = Surname,
                        DateOfBirth = DateOfBirth,
                        ActivationCode = ActivationCode
                    }
                });

                // A response without Success set to true takes the else branch, which throws so
                // the outer catch shows the alert.
                if (activationResponse?.Success == true)
                {
                    // Fetch the state to augment the most recent active (ie, the one just activated) with the correct data
                    // like last sync, sync status, etc.,
                    // This is mostly being overly cautious as the Activate call will do a best effort to fetch data
                    // from My Script List too, but we're just ensuring all the data is fresh, and has been reconciled
                    try
                    {
                        // Picks the item with the latest ActivatedAt. With an empty list, First
                        // throws and the inner catch swallows it, so the refresh is skipped but
                        // the success flow continues.
                        var mostRecentlyActivated = activationResponse.Summary.Items
                                                      .OrderByDescending(x => x.ActivatedAt)
                                                      .First();

                        // Reloads the newly activated list first, and then the overall summary.
                        await ActiveScriptListService.GetAsl(new GetAslRequestDTO
                        {
                            AslId = mostRecentlyActivated.ActiveScriptListId
                        });

                        await ActiveScriptListService.FetchAslsSummary(new GetAslsSummaryRequestDTO());
                    }
                    catch (Exception ex)
                    {
                        //don't throw, just capture
                        SentrySdk.CaptureException(ex);
                    }

                    // Hidden before navigating so the indicator does not stay over the page being
                    // returned to.
                    Loading.Instance.Hide();

                    // Resolved before the modal page is popped; the sheet is shown after the
                    // navigation has finished.
                    var d = MobileDialogService;
                    await NavigationService.GoBackAsync(useModalNavigation: true);

                    await d.DisplaySheetActionSheet("Your My Script List is now connected with  the braraRen app.",
                        "We’re currently collating all your scripts from My Script List with those you already have in the braraRen app. This may take a few minutes.\n\nHere are a few things to keep in mind:\n\n*• Variety of scripts*: You may notice both paper scripts and eScripts appear in your list.\n\n*• Keep your paper scripts*: They are still required when collecting your medications, even if listed in the app.\n\n*• Automatic updates*: New scripts will be automatically added to braraRen app.\n\n*• Archived active scripts*: Connection to My Script List could cause active scripts that were archived or deleted in the braraRen app to reappear.\n\n*• Manage your list*: Archive any scripts that you no longer need for a tidy list. However, scripts from your My Script List cannot be deleted.",
                        new ActionSheetAction { Text = "OK", Style = SelrefenButtonStyle.Primary });


                }
                else
                {
                    // The server's Error text becomes the exception message, with a fallback when
                    // it is null.
                    throw new Exception(activationResponse.Error ?? "An error occurred while activating MySL");
                }

            }
            catch (Exception ex)
            {
                Loading.Instance.Hide();

                // A message starting with "Sorry," is shown as it stands, for example "Sorry, this
                // code has expired." Anything else, such as a network error, is replaced by the
                // generic message.
                var errorMessage = ex.Message.StartsWith("Sorry,")
                    ? ex.Message
                    : "Sorry, we're unable to connect to your My Script List. Check all your details and try again, or contact your pharmacy for further assistance.";

                // Each failure is both reported to Sentry and written to the local log before the
                // alert is shown.
                SentrySdk.CaptureException(ex);
                Logger.Error(ex, "Error activating MySL");
                await MobileDialogService.DisplayNativeAlertAsync(
                    "Unable to connect to My Script List",
                    errorMessage, "OK");
            }
        }
    }
}
