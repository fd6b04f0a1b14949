/*
 * Drives the passkey onboarding step and the shared proceed button. InitializeAsync loads the
 * cached user profile and the server's passkey options together, waiting at most two seconds, and
 * stores them in Profile and Response. Changes to Response and Busy are pushed to
 * ProceedButtonStateController. When no passkey is required, the scene item response is set to
 * null shortly afterwards. A tap on the enabled button either passes straight through or runs a
 * passkey ceremony, then sends the result to the API for verification.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BraraRen.ApiClient;
using BraraRen.DTO.Auth;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.Core.Authentication;
using BraraRen.Mobile.Core.Services.Core.Authentication.Models;
using BraraRen.Mobile.Core.Services.User;
using Prism.Navigation;
using ReactiveUI;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.SetPasskey
{
    public class SetPasskeyContentViewModel : ViewModelBase, IControlExternalProceedButton, ISetSceneItemResponse
    {
        /// <summary>
        /// Each service is wrapped in Lazy, so it is resolved on first use through the protected
        /// accessors below.
        /// </summary>
        private readonly Lazy<IUserService> _userServiceFactory;
        private readonly Lazy<IAuthenticationService> _authenticationServiceFactory;
        private readonly Lazy<Api.Support.IRefitApiFactory<IAuthApi>> _authApiFactory;
        private readonly Lazy<Services.Core.Authentication.Passkeys.IPasskeysManager> _passkeysManager;
        private readonly Lazy<IBrowser> _browser;
        private readonly IDeviceInfo _di;

        protected IUserService UserService => _userServiceFactory.Value;
        protected IAuthenticationService AuthenticationService => _authenticationServiceFactory.Value;
        protected IAuthApi AuthApi => _authApiFactory.Value.Api;

        protected Services.Core.Authentication.Passkeys.IPasskeysManager PasskeysManager => _passkeysManager.Value;

        bool _busy;

        protected bool Busy
        {
            get => _busy;
            set => RaiseAndSetIfChanged(ref _busy, value);
        }

        GetPasskeysResponseDTO _response;
        public GetPasskeysResponseDTO Response
        {
            get => _response;
            set => RaiseAndSetIfChanged(ref _response, value);
        }

        UserProfileDTO _profile;

        protected UserProfileDTO Profile
        {
            get => _profile;
            set => RaiseAndSetIfChanged(ref _profile, value);
        }

        /// <summary>
        /// Picks one of two help pages by platform: Android gets the first, and every other
        /// platform gets the second.
        /// </summary>
        public string Url => _di.Platform == DevicePlatform.Android
            ? "https://safety.google/authentication/passkey"
            : "https://support.apple.com/en-au/102195";

        public IBrowser Browser => _browser.Value;

        public SetPasskeyContentViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IUserService> userServiceFactory,
            Lazy<IAuthenticationService> authenticationServiceFactory,
            Lazy<Api.Support.IRefitApiFactory<IAuthApi>> authApiFactory,
            Lazy<Services.Core.Authentication.Passkeys.IPasskeysManager> passkeysManager,
            Lazy<IBrowser> browser,
            IDeviceInfo di
        ) : base(loggerFactory, navigationServiceFactory)
        {
            _userServiceFactory = userServiceFactory;
            _authenticationServiceFactory = authenticationServiceFactory;
            _authApiFactory = authApiFactory;
            _passkeysManager = passkeysManager;
            _browser = browser;
            _di = di;

            // WhenAnyValue emits the current value at once, while ProceedButtonStateController is
            // still null, so the null-conditional call drops it and only later changes reach the
            // button. A null Response keeps the button disabled.
            this.WhenAnyValue(x => x.Response)
                .Do(
                    dto =>
                    {
                        ProceedButtonStateController?.SetState(dto == null
                            ? new SelrefenButtonState(SelrefenButtonStyle.Disabled, "Continue")
                            : new SelrefenButtonState(SelrefenButtonStyle.Primary, "Continue")
                        );
                    },
                    () => { }
                ).Subscribe();

            // Busy and Response both write the same button, so whichever changes last decides its
            // state; Busy = true disables it while a tap is being handled.
            this.WhenAnyValue(x => x.Busy)
                .Do(
                    b =>
                    {
                        ProceedButtonStateController?.SetState(b
                            ? new SelrefenButtonState(SelrefenButtonStyle.Disabled, "Continue")
                            : new SelrefenButtonState(SelrefenButtonStyle.Primary, "Continue"));
                    },
                    _ => { }
                ).Subscribe();
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Without passkey support the method returns before loading anything, so Profile and
            // Response stay null.
            if (!PasskeysManager.IsAvailable)
            {
                return;
            }

            try
            {
                var pt = UserService.GetCachedUserProfile();
                var rt = AuthApi.GetPasskeys(new GetPasskeysRequestDTO(), default);

                var all = Task.WhenAll(pt, rt);
                // WhenAny does not throw for the inner tasks and only waits up to two seconds;
                // tasks still running after that keep going, but their results are ignored.
                await Task.WhenAny(
                    all,
                    Task.Delay(TimeSpan.FromSeconds(2))
                );

                // A faulted task also counts as completed, so reading Result then throws an
                // AggregateException that the catch below handles.
                if (pt.IsCompleted && rt.IsCompleted)
                {
                    Profile = pt.Result;
                    Response = rt.Result;
                }
                else
                {
                    // On timeout the scene item response is set to null after a 0.1 second delay
                    // instead of waiting longer.
                    Task.Delay(TimeSpan.FromSeconds(0.1)).ContinueWith(_ => SetResponse(null)).FireAndForgetSafeAsync();
                }
            }
            catch
            {
                // A failed load leaves Response null but still enables the button, so the user is
                // not stuck on the step.
                ProceedButtonStateController?.SetState(new SelrefenButtonState(SelrefenButtonStyle.Primary, "Continue"));
            }

            // A missing Response and Required == false both count as not required; for example, a
            // timeout leaves Response null and reaches this branch.
            if (Response?.Required != true)
            {
                Task.Delay(TimeSpan.FromSeconds(0.1)).ContinueWith(_ => SetResponse(null)).FireAndForgetSafeAsync();
            }
        }

        /// <summary>
        /// Going back from this item logs the user out; the account is not created yet, so the
        /// logged-in PreLogout steps are skipped.
        /// </summary>
        protected override async Task GoBackImpl()
        {
            await AuthenticationService.Logout(new LogoutRequest(FromLoggedInState: false));
        }

        public async Task<ExternalProceedButtonInterceptOutcome> OnEnabledButtonTap()
        {
            Busy = true;

            // This also covers a null Response; the step then completes with a null response and
            // no passkey ceremony.
            if (Response is not { Required: true })
            {
                SetResponse?.Invoke(null);
                return ExternalProceedButtonInterceptOutcome.Continue;
            }

            // When both came from InitializeAsync, Profile was assigned in the same step as
            // Response, so it is available here.
            var user = new PublicKeyCredentialUserDTO()
            {
                Id = Response.UserId,
                DisplayName = Profile.Metadata.GivenName,
                Name = "braraRen",
            };

            // Any listed credential means an existing passkey is asserted; none, or a null list,
            // means a new one is created. Convert.FromBase64String throws on a malformed
            // challenge, and that exception leaves this method.
            var outcome = Response.Credentials?.Any() == true
                ? await PasskeysManager.Assert(
                    user,
                    Response.Origin,
                    Convert.FromBase64String(Response.Challenge),
                    Response.Credentials
                )
                : await PasskeysManager.Create(
                    user,
                    Response.Origin,
                    Convert.FromBase64String(Response.Challenge),
                    Response.Credentials
                );

            // An aborted ceremony re-enables the button and stops the proceed action, so the user
            // can try again.
            if (outcome is
                {
                    Kind: Services.Core.Authentication.Passkeys.GetCredentialOutcomeKind.Aborted
                })
            {
                Busy = false;

                return ExternalProceedButtonInterceptOutcome.StopExecution;
            }

            // A null outcome, or one without a response, lets the flow continue without calling
            // the verify endpoint.
            if (outcome?.Response == null)
            {
                return ExternalProceedButtonInterceptOutcome.Continue;
            }

            await AuthApi.VerfiyPasskey(new VerifyPasskeyRequestDTO
            {
                Payload = outcome.Response
            }, default);

            return ExternalProceedButtonInterceptOutcome.Continue;
        }

        public SelrefenButtonState GetDesiredState() => new(SelrefenButtonStyle.Primary, "Continue");

        /// <summary>
        /// Both have public setters and are assigned from outside after construction; they are null
        /// until then.
        /// </summary>
        public IExternalProceedButtonStateController ProceedButtonStateController { get; set; }
        public Func<object, Task> SetResponse { get; set; }
    }
}
