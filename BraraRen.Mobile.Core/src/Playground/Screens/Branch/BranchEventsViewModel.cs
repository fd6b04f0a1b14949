/*
 * Keeps Branch events in a keyed cache and publishes them as groups for the events page, one group
 * per ProcessGuid. Events are sorted newest first inside each group, and groups are ordered by
 * their newest event. InitializeAsync fills the cache from the branch service's persisted updates.
 * ClearAll empties the persisted store first and then the cache, so the bound groups update
 * through the pipeline set up in the constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Branch;
using Prism.Navigation;
using ReactiveUI;
using Serilog;

namespace BraraRen.Mobile.Core.Playground.Screens.Branch
{
    public class BranchEventsViewModel : ViewModelBase
    {
        private ObservableCollection<BranchEvent> _events = new ObservableCollection<BranchEvent>();

        /// <summary>
        /// Keys join the identifier with the event's Unix millisecond time; for example, "Start" at
        /// 1500 ms gets the key "Start-1500", and a second event with that same key replaces the
        /// first.
        /// </summary>
        private readonly SourceCache<BranchEvent, string> _sourceCache = new SourceCache<BranchEvent, string>(x =>
        {
            return $"{x.EventIdentifier}-{x.At.ToUnixTimeMilliseconds()}";
        });

        private readonly ReadOnlyObservableCollection<ObservableGroupedCollection<string, BranchEvent, string>>  _groupedMeds;

        /// <summary>
        /// Resolved only when BranchService is first read.
        /// </summary>
        private readonly Lazy<IBranchService> _branchService;

        public IBranchService BranchService => _branchService.Value;

        public ObservableCollection<BranchEvent> Events
        {
            get => _events;
            set => RaiseAndSetIfChanged(ref _events, value);
        }

        public ReactiveCommand<Unit, Unit> ClearAllCommand { get; set; }

        public BranchEventsViewModel(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory, Lazy<IBranchService> branchService) : base(loggerFactory, navigationServiceFactory)
        {
            {
                _branchService = branchService;

                ClearAllCommand = CreateCommand(ClearAll);
                
                // Lets every event through, so each group exposes all of its items.
                var statusFilter = Observable.Return<Func<BranchEvent, bool>>(x => true);

                // Sorts events by At descending and groups them by ProcessGuid. Each group is
                // wrapped with the same descending order. The groups are then sorted by their
                // first exposed item's At, which is their newest event; an empty group falls back
                // to MinValue and goes last. DisposeMany disposes wrappers for removed groups, and
                // DisposeWith ends the subscription along with the view model.
                _sourceCache
                    .Connect()
                    .Sort(SortExpressionComparer<BranchEvent>.Descending(x => x.At))
                    .Group(x => x.ProcessGuid)
                    .Transform(g => new ObservableGroupedCollection<string, BranchEvent, string>(g, statusFilter, Observable.Return(SortExpressionComparer<BranchEvent>.Descending(x => x.At))))
                    .Sort(SortExpressionComparer<ObservableGroupedCollection<string,BranchEvent, string>>.Descending(a =>  a.ExposedItems.FirstOrDefault()?.At ?? DateTimeOffset.MinValue))
                    .Bind(out _groupedMeds)
                    .DisposeMany()
                    .Subscribe()
                    .DisposeWith(Disposables);
            }
        }

        /// <summary>
        /// Clears persisted storage before the cache; if that call throws, the cache is left alone
        /// and the list still matches what is stored.
        /// </summary>
        private async Task ClearAll(CancellationToken arg)
        {
            await this.BranchService.ClearPersistedUpdates();
            _sourceCache.Clear();
        }

        public ReadOnlyObservableCollection<ObservableGroupedCollection<string, BranchEvent, string>> GroupedMeds
            => _groupedMeds;

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // Runs after base initialization; because the cache is keyed, loading the same updates
            // again replaces entries instead of duplicating them.
            _sourceCache.AddOrUpdate(await BranchService.GetPersistedUpdates());
        }
    }
}
