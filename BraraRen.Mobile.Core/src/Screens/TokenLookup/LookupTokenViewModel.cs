/*
 * Looks up an eScript token and drives the screen that shows it. InitializeAsync reads a URI from
 * navigation parameters and takes its last non-empty path segment as Token. The subscription made
 * in the constructor reacts to every non-null Token by clearing TokenLookupResponse, then
 * rendering a QR image and running the lookup in the background. Commands then work from that
 * response and from WhoFor, which the add and order flows share. Those commands can add the token
 * to a customer's medication list, put it in an order, share it by SMS, open the URI, or navigate
 * back by a route chosen from IngestionMethod and PresentingModallyFromDeepLink.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.Markers;
using BraraRen.DTO.Shared;
using BraraRen.DTO.StoreLookup;
using BraraRen.DTO.TokenLookup;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Core.DebugContent;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.QRRender;
using BraraRen.Mobile.Core.Services.QRRender.Models;
using BraraRen.Mobile.Core.Services.TestToken;
using BraraRen.Mobile.Core.Services.TokenLookup;
using BraraRen.Mobile.Core.Services.User;
using BraraRen.Mobile.Core.Style;
using Prism.Navigation;
using Prism.Services;

using Serilog;

using StackExchange.Profiling;
using Xamarin.Forms;

using SharpColor = System.Drawing.Color;

using Xamarin.Essentials.Interfaces;

using ReactiveUI;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting;
using Xamarin.Essentials;
using Microsoft.Extensions.Configuration;

namespace BraraRen.Mobile.Core.Screens.TokenLookup
{
    /// <summary>
    /// Also serves debug actions through IExposeDebugActions. These load test tokens, change the
    /// ingestion method or force the next lookup to fail.
    /// </summary>
    public class LookupTokenViewModel : ViewModelBase, IExposeDebugActions
    {
        #region Injected layer

        /// <summary>
        /// Each service is held as a Lazy and resolved on the first read of its property, so
        /// building the view model does not construct any of them.
        /// </summary>
        private readonly Lazy<IConfiguration> _configurationFactory;
        protected IConfiguration Configuration => _configurationFactory.Value;

        private readonly Lazy<ITokenLookupService> _tokenLookupServiceFactory;
        protected ITokenLookupService TokenLookupService => _tokenLookupServiceFactory.Value;

        private readonly Lazy<IQRRenderService> _qrRenderServiceFactory;
        protected IQRRenderService QRRenderService => _qrRenderServiceFactory.Value;
        private readonly Lazy<Services.TestToken.ITestTokenService> _testTokenServiceFactory;
        protected Services.TestToken.ITestTokenService TestTokenService => _testTokenServiceFactory.Value;

        private readonly Lazy<IPageDialogService> _mobileDialogServiceFactory;
        protected IPageDialogService MobileDialogService => _mobileDialogServiceFactory.Value;

        private readonly Lazy<IBrowser> _browserFactory;
        protected IBrowser Browser => _browserFactory.Value;

        private readonly Lazy<ILaunchRoutingService> _launchRoutingServiceFactory;
        protected ILaunchRoutingService LaunchRoutingService => _launchRoutingServiceFactory.Value;

        private readonly Lazy<IShare> _shareFactory;
        protected IShare Share => _shareFactory.Value;
        private readonly Lazy<ISms> _smsFactory;
        protected ISms Sms => _smsFactory.Value;

        private readonly Lazy<IUserService> _userService;
        public IUserService UserService => _userService.Value;

        private readonly Lazy<IOrderService> _orderService;
        public IOrderService OrderService => _orderService.Value;
        #endregion
        #region VM properties

        /// <summary>
        /// Raw value from the "token" navigation parameter or a debug action. Token is derived from
        /// it, and OpenInBrowserImpl opens it.
        /// </summary>
        private string _uri;
        public string Uri { get => _uri; set => RaiseAndSetIfChanged(ref _uri, value); }

        /// <summary>
        /// Changing this to a non-null value fires the constructor's subscription, which starts a
        /// fresh QR render and lookup.
        /// </summary>
        private string _token;
        public string Token { get => _token; set => RaiseAndSetIfChanged(ref _token, value); }
        private Stream _qrImage;
        public Stream QRImage
        {
            get => _qrImage;
            set
            {
                RaiseAndSetIfChanged(ref _qrImage, value);
                RaisePropertyChanged(nameof(QRImage));
            }

        }

        /// <summary>
        /// Set in InitializeAsync. ChangeWhoForImpl reads its Customers to build the choice list.
        /// </summary>
        public UserProfileDTO UserProfile { get; set; }

        /// <summary>
        /// Sent with every lookup request, and also decides the route taken by BackImpl and
        /// AddToMedsListImpl.
        /// </summary>
        private TokenIngestionMethod _ingestionMethod;
        public TokenIngestionMethod IngestionMethod { get => _ingestionMethod; set => RaiseAndSetIfChanged(ref _ingestionMethod, value); }

        /// <summary>
        /// Null while a lookup is pending, because OnNewToken clears it first. A failed lookup sets
        /// it to an Error outcome rather than leaving it null.
        /// </summary>
        private PerformTokenLookupResponseDTO _tokenLookupResponse;
        public PerformTokenLookupResponseDTO TokenLookupResponse { get => _tokenLookupResponse; set => RaiseAndSetIfChanged(ref _tokenLookupResponse, value); }

        /// <summary>
        /// Customer the token is added for. The add and order flows prompt for it when it is null.
        /// </summary>
        private CustomerStubDTO _whoFor;
        public CustomerStubDTO WhoFor { get => _whoFor; set => RaiseAndSetIfChanged(ref _whoFor, value); }

        /// <summary>
        /// One-shot flag set only by the "Fail request" debug action. DoTokenLookup clears it on
        /// its next run.
        /// </summary>
        private bool _fail;

        /// <summary>
        /// Comes from the "modal-deeplink" parameter, and is false when that parameter is absent.
        /// </summary>
        private bool _presentingModallyFromDeepLink;
        public bool PresentingModallyFromDeepLink { get => _presentingModallyFromDeepLink; set => RaiseAndSetIfChanged(ref _presentingModallyFromDeepLink, value); }

        #endregion
        #region Commands
        public ReactiveCommand<Unit, Unit> OpenInBrowserCommand { get; set; }
        public ReactiveCommand<Unit, Unit> BackCommand { get; set; }
        public ReactiveCommand<Unit, Unit> AddToMedsListCommand { get; set; }
        public ReactiveCommand<Unit, Unit> OrderNowCommand { get; set; }
        public ReactiveCommand<Unit, Unit> TryAgainCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ChangeWhoForCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ShareCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ShowDisableDeeplinkingInstructionsCommand { get; set; }

        #endregion
        public LookupTokenViewModel(Lazy<ILogger> loggerFactory, Lazy<IConfiguration> configurationFactory, Lazy<INavigationService> navigationServiceFactory, Lazy<ITokenLookupService> tokenLookupServiceFactory, Lazy<IQRRenderService> qrRenderServiceFactory, Lazy<Services.TestToken.ITestTokenService> testTokenServiceFactory, Lazy<IPageDialogService> mobileDialogServiceFactory, Lazy<IBrowser> browserFactory, Lazy<ILaunchRoutingService> launchRoutingServiceFactory, Lazy<IShare> shareFactory, Lazy<IUserService> userService, Lazy<IOrderService> orderService, Lazy<ISms> smsFactory) : base(loggerFactory, navigationServiceFactory)
        {
            using var _ = this.ProfileMethodStepWithClassName();
            _tokenLookupServiceFactory = tokenLookupServiceFactory;
            _qrRenderServiceFactory = qrRenderServiceFactory;
            _testTokenServiceFactory = testTokenServiceFactory;
            _mobileDialogServiceFactory = mobileDialogServiceFactory;
            _browserFactory = browserFactory;
            _launchRoutingServiceFactory = launchRoutingServiceFactory;
            _shareFactory = shareFactory;
            _smsFactory = smsFactory;
            _userService = userService;
            _orderService = orderService;

            _configurationFactory = configurationFactory;

            // Each command receives a CancellationToken. Only the add and order flows pass it on,
            // to AddTokenToList.
            this.OpenInBrowserCommand = CreateCommand((x) => OpenInBrowserImpl(x));
            this.AddToMedsListCommand = CreateCommand((x) => AddToMedsListImpl(x));
            this.OrderNowCommand = CreateCommand((x) => OrderNowImpl(x));
            this.BackCommand = CreateCommand((x) => BackImpl(x));
            this.TryAgainCommand = CreateCommand((x) => TryAgainImpl(x));
            this.ShareCommand = CreateCommand((x) => ShareImpl(x));
            this.ChangeWhoForCommand = CreateCommand((x) => ChangeWhoForImpl(x));
            this.ShowDisableDeeplinkingInstructionsCommand = CreateCommand((x) => ShowDisableDeeplinkingInstructionsImpl(x));


            // WhereNotNull means setting Token to null starts nothing, so the previous QR image
            // and response stay in place.
            this.WhenAnyValue(x => x.Token).WhereNotNull().Subscribe(_ => OnNewToken());
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // A "Store" parameter switches the order service's current store. OrderNowImpl opens
            // the store selection page when no store is set. SetStoreTo is started here without
            // being awaited, and its own catch logs any failure.
            if (parameters is not null)
            {
                if (parameters.ContainsKey("Store"))
                {
                    SetStoreTo(parameters.GetValue<StoreStubDTO>("Store"));
                }
            }
        }

        /// <summary>
        /// Errors from ChangeStore are logged only. The user sees no alert.
        /// </summary>
        private async Task SetStoreTo(IStoreStub store)
        {
            try
            {
                await this.OrderService.ChangeStore(store);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to set store");
            }
        }

        /// <summary>
        /// Builds a link from the "App:Environment" setting. "prod" in any letter case picks one
        /// base address; any other value, or a missing one, picks the other. The token is appended
        /// to either base.
        /// </summary>
        private async Task ShareImpl(CancellationToken arg)
        {
            var url = (string.Equals("prod", Configuration["App:Environment"], StringComparison.InvariantCultureIgnoreCase) ? "https://ausscripts.erx.com.au/scripts/" : "https://egw-etp-int-qrcode-web-au-se.azurewebsites.net/scripts/") + Token;

            var patient = TokenLookupResponse.Payload?.Patient;
            // Returns without sharing unless both names and the brand are non-empty. This also
            // guards the [0] indexing below.
            if (patient is not { GivenName: { Length: > 0 }, FamilyName: { Length: > 0 } })
                return;

            var brand = TokenLookupResponse.Payload?.BrandName;
            if (brand is not {  Length: > 0})
                return;
            
            // Uses initials only. For example, given name "Alex", family name "Smith" and brand
            // "B" give "AS's script for B: " followed by the link.
            var message = $"{patient.GivenName[0]}{patient.FamilyName[0]}'s " + $"script for {brand}: {url}";
            await Sms.ComposeAsync(new SmsMessage() { Body = message });
        }

        #region commands

        /// <summary>
        /// Reruns OnNewToken with the current Token, so the QR and lookup are redone even though
        /// Token has not changed.
        /// </summary>
        private Task TryAgainImpl(CancellationToken arg) => OnNewToken();

        private async Task AddToMedsListImpl(CancellationToken arg)
        {
            try
            {
                // Prompts when no customer is set. If the dialog is dismissed WhoFor stays null,
                // and the second check returns without adding.
                if (WhoFor is null)
                {
                    await ChangeWhoForImpl(arg);
                }
                if (WhoFor is null)
                    return;
                var result = await TokenLookupService.AddTokenToList(new AddTokenToListRequestDTO()
                {
                    Token = Token,
                    ForWho = WhoFor?.CustomerId,
                }, arg);

                // A token that did not come from a deep link, or one shown modally, goes back with
                // refresh=true. A deep link shown non-modally instead navigates to the destination
                // chosen by launch routing.
                if (IngestionMethod != TokenIngestionMethod.DeepLink || PresentingModallyFromDeepLink)
                    await NavigationService.GoBackAsync(new NavigationParameters { { "refresh", true } }, useModalNavigation: true, animated: true);
                else
                    await LaunchRoutingService.DetermineLaunchDestination().Navigate(NavigationService, animated: true);
            }
            catch (Exception e)
            {
                // Any failure in the prompt, the add request or the navigation ends here as a
                // logged error and one generic alert.
                Logger.Error(e, "Adding token to Medication list");
                await this.MobileDialogService.DisplayAlertAsync("Error", "Unable to add the token to your medication list", "Ok");
            }
        }
        private async Task OrderNowImpl(CancellationToken arg)
        {
            try
            {
                // With no store, OK opens store selection modally and adds nothing in this call.
                // Cancel falls back to the plain medication-list flow.
                if (OrderService.CurrentStore is null)
                {
                    if (await this.MobileDialogService.DisplayAlertAsync("Select Store", "Our pharmacies are independently owned businesses. Please select your local store to start shopping.", "Ok", "Cancel"))
                    {
                        await NavigationService.NavigateAsync("BaseNavigationPage/SelectStorePage", useModalNavigation: true);
                    }
                    else
                    {
                        await AddToMedsListImpl(arg);
                    }
                }
                else
                {
                    if (WhoFor is null)
                    {
                        await ChangeWhoForImpl(arg);
                    }
                    if (WhoFor is null)
                        return;
                    // Same customer check and add request as AddToMedsListImpl, but the returned
                    // PrescriptionId is needed to build the order item.
                    var result = await TokenLookupService.AddTokenToList(new AddTokenToListRequestDTO()
                    {
                        Token = Token,
                        ForWho = WhoFor?.CustomerId,
                    }, arg);
                    // A missing PrescriptionId is turned into an exception so that the catch below
                    // logs it and shows the standard alert. The token has already been added at
                    // this point.
                    if(result.PrescriptionId is null)
                    {
                        throw new Exception(":(");
                    }

                    // Order item of kind Token, labelled with the looked-up brand name and keyed
                    // by the new prescription id.
                    var procurable = new ProcurableStub(
                        ShoppingApi.Shared.Enum.OrderItemKind.Token,
                        TokenLookupResponse.Payload.BrandName,
                        "token_script",
                        result.PrescriptionId);

                    // The cast throws InvalidCastException if OrderService does not implement
                    // IOrderProcurableStateProvider. That exception is handled by the same catch.
                    await ((IOrderProcurableStateProvider)OrderService).ToggleMedicationInOrder(procurable, true);

                    // Returns with refresh and a tab request that selects MyOrderPage.
                    await NavigationService.GoBackAsync(new NavigationParameters { { "refresh", true }, { "TabNavigationRequest", new TabNavigationRequest { SelectTab = "MyOrderPage" } } }, useModalNavigation: true, animated: true);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Adding token to Medication list");
                await this.MobileDialogService.DisplayAlertAsync("Error", "Unable to add the token to your medication list", "Ok");
            }
        }

        /// <summary>
        /// Checks run in order. A modal deep link or manual entry pops; any other non-deep-link
        /// method goes back; a non-modal deep link re-enters launch routing. Because the modal
        /// check comes first, a modal deep link pops instead of re-routing.
        /// </summary>
        private async Task BackImpl(CancellationToken arg)
        {
            if (PresentingModallyFromDeepLink || IngestionMethod == TokenIngestionMethod.ManualEntry)
                await PopImpl();
            else if (IngestionMethod != TokenIngestionMethod.DeepLink)
                await GoBackImpl();
            else
                await LaunchRoutingService.DetermineLaunchDestination().Navigate(NavigationService, animated: true);
        }

        /// <summary>
        /// Does nothing unless Uri is non-blank and a well-formed absolute URI. A bare token with
        /// no scheme therefore opens nothing.
        /// </summary>
        private async Task OpenInBrowserImpl(CancellationToken canceller)
        {
            if (string.IsNullOrWhiteSpace(Uri) is false && System.Uri.IsWellFormedUriString(Uri, UriKind.Absolute))
            {
                try
                {
                    await Browser.OpenAsync(Uri, new BrowserLaunchOptions
                    {
                        LaunchMode = BrowserLaunchMode.SystemPreferred,
                        Flags = BrowserLaunchFlags.PresentAsFormSheet,
                        TitleMode = BrowserTitleMode.Hide,
                        PreferredToolbarColor = (SharpColor)Styles.Instance.AppColours.Accent,
                        PreferredControlColor = (SharpColor)Styles.Instance.AppColours.TextOnPrimaryColour
                    });
                }
                catch (Exception e)
                {
                    // Failure to launch the browser only shows an alert and is not logged.
                    await this.MobileDialogService.DisplayAlertAsync("Error", "Unable to launch the eScript web page", "Ok");
                }
            }
        }

        private async Task ChangeWhoForImpl(CancellationToken canceller)
        {
            // OrderByDescending on a bool puts the Self customer first, then the others follow by
            // given name, ignoring case. Labels read "GIVEN SURNAME" in upper case. A null choice
            // (dismissed dialog) keeps the previous WhoFor through the ?? operator.
            WhoFor = await MobileDialogService.Choose("Who is this eScript for?", UserProfile.Customers.OrderByDescending(x => x.RelationshipKind == CustomerRelationshipKind.Self).ThenBy(x => x.GivenName, StringComparer.OrdinalIgnoreCase).ToList(), x => (x.GivenName + " " + x.Surname).ToUpper(), continueText: "Continue") ?? WhoFor;
        }

        private async Task ShowDisableDeeplinkingInstructionsImpl(CancellationToken arg)
        {
            try
            {
                // Opens a fixed help page with the same browser options as OpenInBrowserImpl.
                await Browser.OpenAsync("https://pharmacy.example/learn/how-to-change-escript-deep-link-preference", new BrowserLaunchOptions
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    Flags = BrowserLaunchFlags.PresentAsFormSheet,
                    TitleMode = BrowserTitleMode.Hide,
                    PreferredToolbarColor = (SharpColor)Styles.Instance.AppColours.Accent,
                    PreferredControlColor = (SharpColor)Styles.Instance.AppColours.TextOnPrimaryColour
                });
            }
            catch (Exception e)
            {
                await this.MobileDialogService.DisplayAlertAsync("Error", "Unable to launch the eScript web page", "Ok");
            }
        }
        #endregion
        #region lifecycle methods

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            using var _ = this.ProfileMethodStepWithClassName();
            await base.InitializeAsync(parameters);

            // The profile is fetched before Token is assigned. The single-customer default below
            // depends on it.
            this.UserProfile = await UserService.FetchUserProfile();
            this.PresentingModallyFromDeepLink = parameters.GetValue<bool?>("modal-deeplink") ?? false;
            // Uri and IngestionMethod are set before Token, because assigning Token fires the
            // lookup, and the lookup reads IngestionMethod.
            this.Uri = parameters.GetValue<string>("token");
            this.IngestionMethod = parameters.GetValue<TokenIngestionMethod>("token-ingestion-method");
            // Takes the last non-empty segment after splitting on '/'. For "a/b/ABC/" the segments
            // are "a", "b", "ABC" and "", which gives "ABC". A value with no '/' is returned as
            // is, and a null Uri leaves Token null, so no lookup starts.
            this.Token = this.Uri?.Split('/', StringSplitOptions.None).LastOrDefault(x => x.Length > 0);

            if (this.UserProfile?.Customers?.Count == 1)
            {
                // The token has been scanned, only one customer can take the eScript so we should default to them
                this.WhoFor = this.UserProfile?.Customers?.FirstOrDefault();
            }
        }
        /// <summary>
        /// The QR render and the lookup run concurrently and neither is awaited here, so this task
        /// completes almost at once. The colour used is always black.
        /// </summary>
        private async Task OnNewToken()
        {
            this.TokenLookupResponse = null;
            var colour = Xamarin.Forms.Color.Black;
            if(Token is string t)
                SetQRImage(t, colour).FireAndForgetSafeAsync();

            DoTokenLookup().FireAndForgetSafeAsync();
        }

        public async Task SetQRImage(string t, Color colour)
        {
            // The QR is rendered in black on white with option value 16 and no quiet zone. The
            // property setter raises PropertyChanged again after setting, so the image refreshes
            // even if the same stream is assigned.
            this.QRImage = (await this.QRRenderService.RenderQR<Stream>(new RenderQRRequest<Stream>(t, new RenderQROptions(16, IncludeQuietZone: false, false, new QRRenderService.ColourPreferences(colour, Color.White))))).Output;
        }

        /// <summary>
        /// In the forced-failure path the flag is cleared first, so only one lookup fails. After a
        /// one-second delay an Error response is stored without Uri and the method returns,
        /// skipping HandleProfile.
        /// </summary>
        private async Task DoTokenLookup()
        {
            using var _ = this.ProfileMethodStepWithClassName();
            if (_fail)
            {
                _fail = false;
                await Task.Delay(TimeSpan.FromSeconds(1));
                this.TokenLookupResponse = new PerformTokenLookupResponseDTO
                {
                    Token = Token,
                    Outcome = PerformTokenLookupOutcome.Error,
                    ErrorInfo = new ElectronicPrescriptionErrorInfoDTO()
                    {
                        Message = "An error occurred when attempting to look up your electronic prescription. Please try again later",
                    }
                };
                return;
            }

            try
            {
                // The extracted Token is sent as TokenOrUri together with the current ingestion
                // method.
                var result = await TokenLookupService.LookupToken(new LookupTokenRequestDTO()
                {
                    IngestionMethod = IngestionMethod,
                    TokenOrUri = Token
                });
                this.TokenLookupResponse = result.Response;
            }
            catch (Exception e)
            {
                // Any exception from the service becomes an Error response carrying both Token and
                // Uri, so the screen always ends with a response object.
                this.TokenLookupResponse = new PerformTokenLookupResponseDTO
                {
                    Outcome = PerformTokenLookupOutcome.Error,
                    Token = Token,
                    Uri = Uri,
                    ErrorInfo = new ElectronicPrescriptionErrorInfoDTO()
                    {
                        Message = "An error occurred when attempting to look up your electronic prescription. Please try again later",
                    }
                };
            }
            HandleProfile();
        }

        private void HandleProfile()
        {
        }
        #endregion
        #region Misc
        /// <summary>
        /// Needs TokenLookupResponse and its Payload to be non-null. Examples: repeat 0 of 0 gives
        /// "Original (no repeats)", 0 of 5 gives "Original (5 repeats)", 5 of 5 gives "Repeat 5 of
        /// 5 (Last repeat)", and 2 of 5 gives "Repeat 2 of 5". A negative RepeatNumber falls
        /// through to the last case.
        /// </summary>
        public string GetScriptRepeatsMessage()
        {
            string repeatMessage = null;
            if (TokenLookupResponse.Payload.RepeatNumber == 0)
            {
                if (TokenLookupResponse.Payload.NumberOfRepeats == 0)
                    repeatMessage = "Original (no repeats)";
                else
                    repeatMessage = $"Original ({TokenLookupResponse.Payload.NumberOfRepeats} repeats)";
            }
            else if (TokenLookupResponse.Payload.RepeatNumber > 0 && TokenLookupResponse.Payload.RepeatNumber == TokenLookupResponse.Payload.NumberOfRepeats)
                repeatMessage = $"Repeat {TokenLookupResponse.Payload.RepeatNumber} of {TokenLookupResponse.Payload.NumberOfRepeats} (Last repeat)";
            else
                repeatMessage = $"Repeat {TokenLookupResponse.Payload.RepeatNumber} of {TokenLookupResponse.Payload.NumberOfRepeats}";
            return repeatMessage;
        }
        #endregion
        #region exposedebugactions
        public Task<List<MagicDebugActionBase>> GetDebugActions()
        {
            // Produces ten actions: four that set Token directly, four that set a URL and derive
            // Token from it, then the ingestion-method and fail actions. All are cast to the base
            // type.
            return Task.FromResult(new[] { ExampleTokens("Active"), ExampleTokens("Expired"), ExampleTokens("Dispensed"), ExampleTokens("Cancelled"), ExampleTokenUri("Active"), ExampleTokenUri("Expired"), ExampleTokenUri("Dispensed"), ExampleTokenUri("Cancelled") }.SelectMany(x => x).Concat(new MagicDebugAction[]
            {
                new("Set Ingestion Method", async () =>
                {
                    // After a new method is chosen, OnNewToken redoes the lookup so the current
                    // token is checked under that method.
                    IngestionMethod = await MobileDialogService.Choose("set ingestion method", Enum.GetValues(typeof(TokenIngestionMethod)).OfType<TokenIngestionMethod>().ToList(), x => x.ToString());
                    await OnNewToken();
                }),
                new("Fail request", async () =>
                {
                    // Sets the flag and then reruns the lookup, which consumes it.
                    _fail = true;
                    await OnNewToken();
                })
            }).OfType<MagicDebugActionBase>().ToList());
        }
        /// <summary>
        /// Sets only Token and leaves Uri unchanged, so OpenInBrowserImpl still uses any earlier
        /// URI.
        /// </summary>
        private IEnumerable<MagicDebugAction> ExampleTokens(string x) => new[]
        {
            new MagicDebugAction(x, async () =>
            {
                Token = TestTokenService.GetToken(x);
            })
        };

        private IEnumerable<MagicDebugAction> ExampleTokenUri(string x) => new[]
        {
            new MagicDebugAction(x + " (Url)", async () =>
            {
                Uri = TestTokenService.GetTokenUrl(x);
                // Derives Token from the test URL with the same last-segment rule as
                // InitializeAsync.
                Token = Uri?.Split('/', StringSplitOptions.None).LastOrDefault(x => x.Length > 0);
            })
        };
        #endregion
    }
}
