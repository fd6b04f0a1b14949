using System;
using System.Threading.Tasks;
using BraraRen.DTO.Account;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.Onboarding.Models;
using BraraRen.Mobile.Core.Services.User;
using Prism.Navigation;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.GenericsPreference
{
    public class GenericsPreferenceViewModel : ViewModelBase,
        IControlExternalProceedButton,
        ISetSceneItemResponse
    {
        private OnboardingState _onboardingState;
        private readonly Lazy<IUserService> _userService;
        /// <summary>
        /// The Lazy is resolved on first access, which here happens only when a save runs.
        /// </summary>
        public IUserService UserService => _userService.Value;
        
        public GenericMedicationsPreference Preference
        {
            get => _onboardingState.RegistrationPreferences.GenericsPreference;
            set => _onboardingState.RegistrationPreferences.GenericsPreference = value;
        }

        public GenericsPreferenceViewModel(Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            OnboardingState onboardingState,
            Lazy<IUserService> userService) : base(loggerFactory, navigationServiceFactory)
        {
            _onboardingState = onboardingState;
            _userService = userService;
            Logger.Information("{@OnboardingState}", onboardingState);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // Re-applies the stored value so the button shows the matching state as soon as the
            // step initializes.
            await SetGenericsPreference(Preference);
        }

        public async Task SetGenericsPreference(GenericMedicationsPreference preference)
        {
            Preference = preference;
            
            // Null-conditional because the host may not have assigned the controller yet; in that
            // case the value is only stored.
            ProceedButtonStateController?.SetState(GetDesiredState());
        }
        
        public SelrefenButtonState GetDesiredState()
        {
            return Preference switch
            {
                GenericMedicationsPreference.Default => new SelrefenButtonState
                    (SelrefenButtonStyle.Secondary, "I'll decide later"),
                _ => new SelrefenButtonState
                    (SelrefenButtonStyle.Primary, "Continue")
            };
        }

        #region Navigational Controls

        public IExternalProceedButtonStateController ProceedButtonStateController { get; set; }
        public Func<object, Task> SetResponse { get; set; }

        private void SavePreferenceIfNeeded()
        {
            // Only an account in AcceptanceRequired status saves from this step. For any other
            // status, the preference just stays in the onboarding state.
            if (_onboardingState.AccountStatus != ContinueExternalAuthenticationOutcomeKind.AcceptanceRequired) 
                return;
            // Not awaited: FireAndForgetSafeAsync runs the save in the background, so the tap
            // returns Continue at once.
            SetGenericPreferenceAndUpdateProfile().FireAndForgetSafeAsync();
        }

        private async Task SetGenericPreferenceAndUpdateProfile()
        {
            // Only Prefer maps to true; DoNotPrefer and Default both send false. The profile is
            // fetched again after the update.
            await UserService.UpdateGenericPreference(new UpdateGenericsPreferenceRequestDTO
            {
                Preferred = Preference == GenericMedicationsPreference.Prefer
            });

            // Update the user profile in the background
            await UserService.FetchUserProfile();
        }

        public async Task<ExternalProceedButtonInterceptOutcome> OnEnabledButtonTap()
        {
            SavePreferenceIfNeeded();

            return ExternalProceedButtonInterceptOutcome.Continue;
        }
        #endregion
    }
}
