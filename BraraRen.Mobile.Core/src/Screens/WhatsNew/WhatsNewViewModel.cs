/*
 * Pages through one feature set on a "what's new" screen. Fetch loads every set from the user
 * service and keeps the newest one matching FeatureSetIdentifier, or the newest overall when no
 * identifier was passed. It then preloads each feature's image and marks the set as seen without
 * waiting. When Data first arrives, the first feature is shown. After that, changes to
 * CurrentFeatureIndex drive CurrentFeature, CanGoBack and CanGoForward on the synchronization
 * context captured at construction. SeekFeatureCommand moves the index. Stepping past the last
 * feature runs the set's Then action, or pops the screen when there is none.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading;
using BraraRen.DTO.NewFeatures;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.WhatsNew.Dialogs;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.User;
using Prism.Navigation;
using ReactiveUI;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.WhatsNew
{
    public class WhatsNewViewModel : ScreenStateViewModel<NewFeatureSetDTO>
    {
        /// <summary>
        /// Both services are resolved only on first access through their properties.
        /// </summary>
        private readonly Lazy<IUserService> _userServiceFactory;
        private readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;

        public IUserService UserService => _userServiceFactory.Value;
        public IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;

        private int _currentFeatureIndex;
        public int CurrentFeatureIndex
        {
            get => _currentFeatureIndex;
            set => RaiseAndSetIfChanged(ref _currentFeatureIndex, value);
        }

        private NewFeatureDTO? _currentFeature;
        public NewFeatureDTO? CurrentFeature
        {
            get => _currentFeature;
            set => RaiseAndSetIfChanged(ref _currentFeature, value);
        }

        private bool _canGoForward;
        public bool CanGoForward
        {
            get => _canGoForward;
            set => RaiseAndSetIfChanged(ref _canGoForward, value);
        }

        private bool _canGoBack;
        public bool CanGoBack
        {
            get => _canGoBack;
            set => RaiseAndSetIfChanged(ref _canGoBack, value);
        }

        public string? FeatureSetIdentifier { get; set; }

        /// <summary>
        /// Takes a signed offset that is added to CurrentFeatureIndex.
        /// </summary>
        public ReactiveCommand<int, Unit> SeekFeatureCommand { get; set; }

        public override bool WaitForFetchIfNoCache => true;

        public WhatsNewViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IMobileDialogService> mobileDialogServiceFactory,
            Lazy<IUserService> userServiceFactory) : base(
            loggerFactory,
            navigationServiceFactory)
        {
            _mobileDialogServiceFactory = mobileDialogServiceFactory;
            _userServiceFactory = userServiceFactory;

            SeekFeatureCommand = this.CreateCommand<int>(SeekFeature);

            // When Data or Features is null, the lifted comparison yields false, so forward is
            // disabled.
            this.WhenAnyValue(x => x.CurrentFeatureIndex, x => x.Data, (idx, data) => data?.Features?.Count >= idx)
                .ObserveOn(SynchronizationContext.Current!)
                .Subscribe(canGoForward => { CanGoForward = canGoForward; });

            // Back is enabled at any index above 0.
            this.WhenAnyValue(x => x.CurrentFeatureIndex)
                .Select(idx => idx > 0)
                .ObserveOn(SynchronizationContext.Current!)
                .Subscribe(canGoBack => { CanGoBack = canGoBack; });

            // Nothing is emitted until Data is set. The index is used directly on Features, which
            // SeekFeature keeps in range.
            this.WhenAnyValue(x => x.CurrentFeatureIndex)
                .Where(_ => Data is not null)
                .Select(idx => Data.Features[idx])
                .ObserveOn(SynchronizationContext.Current!)
                .Subscribe(feature => { CurrentFeature = feature; });

            // Take(1) means only the first non-null Data resets to feature 0; later Data changes
            // leave CurrentFeature to the index subscription.
            this.WhenAnyValue(x => x.Data)
                .WhereNotNull()
                .Take(1)
                .ObserveOn(SynchronizationContext.Current!)
                .Subscribe(_ => { CurrentFeature = Data.Features[0]; });
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // The identifier is null when the parameter is absent, and Fetch then accepts any set.
            FeatureSetIdentifier = parameters.GetValue<string?>("FeatureSetIdentifier");
        }

        private async Task SeekFeature(int by, CancellationToken arg2)
        {
            // Example: with 3 features at index 2, a step of +1 gives 3 >= 3, so the screen leaves
            // via Then or Pop and the index is unchanged.
            if (CurrentFeatureIndex + by >= Data.Features.Count)
            {
                if (Data?.Then is { } then)
                    await HandleThen(then);
                else
                    await PopCommand.ExecuteAsync();
                return;
            }


            // After the check above, the clamp only affects backward steps. For example, index 0
            // plus -1 gives -1, which is clamped to 0.
            CurrentFeatureIndex = Math.Clamp(CurrentFeatureIndex + by, 0, Data.Features.Count - 1);
        }

        protected override async Task<NewFeatureSetDTO?> GetFromCache()
        {
            // No cached feature set is ever supplied.
            return null;
        }

        protected override async Task<NewFeatureSetDTO?> Fetch(CancellationToken ct)
        {
            // Sorting by newest Timestamp first makes FirstOrDefault return the latest set that
            // matches. A null FeatureSetIdentifier matches every set.
            NewFeatureSetDTO? set = (await UserService.FetchNewFeatureSets(ct)).FeatureSets
                .OrderByDescending(x => x.Timestamp)
                .FirstOrDefault(x => FeatureSetIdentifier == null || x.Identifier == FeatureSetIdentifier);

            //Preload images
            foreach (NewFeatureDTO feature in set.Features)
            {
                // Each image failure is logged and skipped, so one bad URL neither stops the
                // remaining preloads nor fails the fetch.
                try
                {
                    await ImageService.Instance.LoadUrl(feature.Image.ImageUrl).PreloadAsync();
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Failed to preload image for feature {Feature}", feature.Title);
                }
            }

            // Not awaited and given no cancellation token, so the fetch returns the set without
            // waiting for the seen-marker call.
            UserService.SetSeenFeatureSet(new SetSeenFeatureSetRequestDTO()
            {
                FeatureSetIdentifier = set.Identifier,
            }, default).FireAndForgetSafeAsync();

            return set;
        }

        private async Task HandleThen(string then)
        {
            // This is the only recognised value. Any other value is logged and nothing further
            // happens, so the screen stays open.
            if (then == "manage-script-list-expectations")
            {
                // Dismiss is left unset here because the dialog view assigns it when this view
                // model becomes its binding context. ShowScripts goes back modally with a
                // TabNavigationRequest that selects the ScriptListPage tab.
                var viewModel = new ManageScriptListExpectationsDialogViewModel()
                {
                    ShowScripts = () => NavigationService.GoBackAsync(
                        new NavigationParameters()
                        {
                            {
                                "TabNavigationRequest",
                                new TabNavigationRequest()
                                {
                                    SelectTab = "ScriptListPage"
                                }
                            }
                        },
                        useModalNavigation: true)
                };
                await MobileDialogService.DisplayCustom<ManageScriptListExpectationsDialogView>(viewModel);
                return;
            }

            Logger.Warning("Unknown 'then' value: {Then}", then);
        }
    }
}
