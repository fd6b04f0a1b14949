/*
 * Edits one dependant's details. InitializeAsync copies the dependant passed in the navigation
 * parameters and fills the bindable properties from it. The given name, surname and generics
 * preference setters also write straight into that copy. Reactive pipelines set up in the
 * constructor turn each field into a validation state, and CanSave is true only when the form is
 * dirty and all three rules pass. Save and Remove call the user service and then navigate back
 * with the dependant, while SetNdssNumber opens a dialog and then reloads the profile to pick up
 * the new number.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using CustomerApi.Shared.DTO;
using BraraRen.DTO.Shared;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Screens.Abstractions.Markers;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Ndss;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.Dialog.Dialogs.Ndss;
using BraraRen.Mobile.Core.Services.User;
using NodaTime;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.More.Dependants.Dependants
{
    public class EditDependantViewModel : ViewModelBase, IHaveDateOfBirthWithValidation, IInvokeNdssNumberDialog
    {
        private readonly Lazy<IUserService> _userService;
        private readonly Lazy<IMobileDialogService> _mobileDialogService;
        private readonly Func<NdssDialogConfiguration, NdssDialogViewModel> _ndssNumberDialogViewModelFactory;
        /// <summary>
        /// Working copy of the dependant, which is null until InitializeAsync runs, so setting
        /// GivenName, Surname or PrefersGenerics before then throws a NullReferenceException.
        /// </summary>
        private CustomerStubDTO _dependant;
        private string _givenName;
        private string _surname;
        private LocalDate? _dateOfBirth;
        private string _ndssNumber;
        private bool _prefersGenerics;


        /// <summary>
        /// Set once, on the first property change after initialisation, and never reset in this
        /// class.
        /// </summary>
        private bool _dirty;
        private bool _canSave;
        private bool _isUpdating;

        public IUserService UserService => _userService.Value;
        public IMobileDialogService MobileDialogService => _mobileDialogService.Value;
        IMobileDialogService IInvokeNdssNumberDialog.DialogService => MobileDialogService;
        Func<NdssDialogConfiguration, NdssDialogViewModel>
            IInvokeNdssNumberDialog.ViewModelFactory => _ndssNumberDialogViewModelFactory;

        public string GivenName
        {
            get => _givenName;
            // The value is written to the working copy first, and that assignment yields the same
            // string for the backing field, so both always match.
            set => RaiseAndSetIfChanged(ref _givenName, _dependant.GivenName = value);
        }

        public string Surname
        {
            get => _surname;
            set => RaiseAndSetIfChanged(ref _surname, _dependant.Surname = value);
        }

        public LocalDate? DateOfBirth
        {
            get => _dateOfBirth;
            // Unlike the name setters, this one does not copy the date into the working copy, and
            // Save sends no date.
            set => RaiseAndSetIfChanged(ref _dateOfBirth, value);
        }

        public string NdssNumber
        {
            get => _ndssNumber;
            set
            {
                // This setter does not write into the working copy, which instead gets the number
                // from the server after the NDSS dialog.
                RaiseAndSetIfChanged(ref _ndssNumber, value);
            }
        }

        public bool PrefersGenerics
        {
            get => _prefersGenerics;
            set => RaiseAndSetIfChanged(ref _prefersGenerics, _dependant.PrefersGenerics = value);
        }

        public bool Dirty { get => _dirty; set => RaiseAndSetIfChanged(ref _dirty, value); }
        public bool CanSave { get => _canSave; set => RaiseAndSetIfChanged(ref _canSave, value); }
        public bool IsUpdating { get => _isUpdating; set => RaiseAndSetIfChanged(ref _isUpdating, value); }

        public ReactiveCommand<Unit, Unit> SetNdssNumberCommand { get; set; }
        public ReactiveCommand<Unit, Unit> SaveCommand { get; set; }
        public ReactiveCommand<Unit, Unit> RemoveCommand { get; set; }

        public ValidationRule GivenNameValidation = new ValidationRule
        { Description = "Given name should contain at least two characters" };

        public ValidationRule SurnameNameValidation = new ValidationRule
        { Description = "Surname should contain at least two characters" };

        public ValidationRule DateOfBirthValidation { get; set; } = new ValidationRule { Description = "" };

        public EditDependantViewModel(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory,
            Lazy<IMobileDialogService> mobileDialogService, Lazy<IUserService> userService,
            Func<NdssDialogConfiguration, NdssDialogViewModel>
                ndssNumberDialogViewModelFactory) : base(loggerFactory,
            navigationServiceFactory)
        {
            {
                _mobileDialogService = mobileDialogService;
                _userService = userService;
                _ndssNumberDialogViewModelFactory = ndssNumberDialogViewModelFactory;

                SaveCommand = CreateCommand(Save);
                RemoveCommand = CreateCommand(Remove);
                SetNdssNumberCommand = CreateCommand(SetNdssNumber);

                // Without these, a failed service call would leave IsUpdating true, because the
                // reset at the end of Save and Remove is never reached.
                SaveCommand.ThrownExceptions.Subscribe(x => { IsUpdating = false; });
                RemoveCommand.ThrownExceptions.Subscribe(x => { IsUpdating = false; });
                var grace = TimeSpan.FromSeconds(0.2);

                // Blank input fails validation; only the initial null is skipped. A failing result
                // is held back for 0.2 s, while a passing one applies at
                // once. For example, "A" shows an error after 0.2 s, and "Al" clears it
                // immediately.
                this.WhenAnyValue(x => x.GivenName)
                    .Where(x => x != null)
                    .Select(x => string.IsNullOrWhiteSpace(x) || x.Length < 2)
                    .ThrottleToUI(x => x ? grace : TimeSpan.Zero)
                    .Subscribe(x => GivenNameValidation.State = x ? ValidationState.Failed : ValidationState.Passed);

                // Uses the same rule and timing as the given name.
                this.WhenAnyValue(x => x.Surname)
                    .Where(x => x != null)
                    .Select(x => string.IsNullOrWhiteSpace(x) || x.Length < 2)
                    .ThrottleToUI(x => x ? grace : TimeSpan.Zero)
                    .Subscribe(x => SurnameNameValidation.State = x ? ValidationState.Failed : ValidationState.Passed);

                // A null date compares as false under the lifted operator, so an empty date passes
                // and only a date after today fails. Today is read again on each emission, so the
                // limit moves with the clock.
                this.WhenAnyValue(x => x.DateOfBirth)
                    .Select(x => x > LocalDate.FromDateTime(DateTime.Today))
                    .ThrottleToUI(x => TimeSpan.Zero)
                    .Subscribe(x => DateOfBirthValidation.State = x ? ValidationState.Failed : ValidationState.Passed);

                // Recomputes whenever any of the four values changes; for example, a dirty form
                // with a one-letter surname gives false.
                this.WhenAnyValue(x => x.Dirty,
                        x => x.GivenNameValidation.State,
                        x => x.SurnameNameValidation.State,
                        x => x.DateOfBirthValidation.State,
                        (dirty, v1, v2, v3) => dirty && v1 == ValidationState.Passed && v2 == ValidationState.Passed && v3 == ValidationState.Passed)
                    .Subscribe(x => CanSave = x);
            }
        }

        /// <summary>
        /// Asks for confirmation first, and choosing Cancel returns before anything is sent or
        /// IsUpdating changes.
        /// </summary>
        private async Task Remove(CancellationToken arg)
        {
            var question = await MobileDialogService.DisplayNativeAlertAsync(
                "Remove Dependant",
                "Once you remove your dependant, you will no longer be able to your dependant’s prescriptions online. You will need to ask your pharmacist to set it up for you.",
                "Remove", "Cancel");

            if (!question)
                return;

            IsUpdating = true;

            await UserService.RemoveDependant(new BraraRen.DTO.User.RemoveDependantRequestDTO
            {
                DependantId = _dependant.CustomerId,
            }, arg);

            // The tuple becomes a navigation parameter keyed "RemoveDependant", which lets the
            // previous screen tell a removal from an edit keyed "Dependant".
            await NavigationService.GoBackAsync(("RemoveDependant", _dependant));
            IsUpdating = false;
        }

        private async Task Save(CancellationToken ct)
        {
            // Guards against running when the form is unchanged or invalid, even if the command is
            // invoked directly.
            if (!CanSave)
                return;

            IsUpdating = true;

            // The names and generics preference come from the properties, while email, gender and
            // phone pass through unchanged from the working copy.
            await UserService.UpdateDependant(new UpdateDependantRequestDTO()
            {
                DependantId = _dependant.CustomerId,
                Surname = Surname,
                GivenName = GivenName,
                Email = _dependant.Email,
                Gender = _dependant.Gender,
                Phone = _dependant.Phone,
                PreferGenericSubstitution = PrefersGenerics,
            }, ct);

            await NavigationService.GoBackAsync(("Dependant", _dependant));
            IsUpdating = false;
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // The empty with expression makes a shallow copy of the record, so edits made through
            // the setters do not change the instance held by the previous screen.
            _dependant = parameters.GetValue<CustomerStubDTO>("Dependant") with { };

            GivenName = _dependant.GivenName;
            Surname = _dependant.Surname;
            // Converting from DateTime to LocalDate keeps only the calendar date, and a missing
            // date stays null.
            DateOfBirth = _dependant.DateOfBirth is {} dob
                ? LocalDate.FromDateTime(dob)
                : (LocalDate?) null;
            PrefersGenerics = _dependant.PrefersGenerics;
            NdssNumber = _dependant.NdssNumber;

            // WhenAnyValue emits the current values as soon as it subscribes. Skip(1) drops that
            // first emission, and Take(1) turns the first real edit into Dirty = true and then
            // completes. Subscribing after the assignments above keeps the loaded values from
            // marking the form dirty.
            this.WhenAnyValue(
                x => x.GivenName,
                x => x.Surname,
                x => x.DateOfBirth,
                x => x.PrefersGenerics,
                (p1, p2, p3,p4) => (p1, p2, p3, p4)).Skip(1).Take(1)
                    .Subscribe(_ =>
                    {
                        Dirty = true;
                    });
        }

        private async Task SetNdssNumber(CancellationToken arg)
        {
            var result = await this.ShowNdssNumberDialogAsync(_dependant);
            // Any outcome other than Cancel starts a reload without awaiting it, so the command
            // finishes as soon as the dialog closes.
            if (result != NdssDialogOutcome.Cancel)
                TryGetUpdatedNdssNumber().FireAndForgetSafeAsync();
        }

        private async Task TryGetUpdatedNdssNumber()
        {
            var profile = await UserService.FetchUserProfile();
            // Replaces the working copy with the server's instance, and First throws if the
            // dependant is no longer in the profile. Later setter writes go into this new object.
            _dependant = profile.Customers.First(x => x.CustomerId == _dependant.CustomerId);
            NdssNumber = _dependant.NdssNumber;
        }
    }
}
