/*
 * Keeps the displayed list of the user's dependants in sync with the user profile and with changes
 * passed back through navigation. GetFromCache and Fetch load the profile and keep only customers
 * with a Dependant relationship. Each new Data value is merged into a SourceCache keyed by
 * CustomerId, and that cache feeds the sorted Dependants collection the view binds to. On return
 * navigation, a "Dependant" or "RemoveDependant" parameter updates the cache at once, and then a
 * fetch is started to refresh from the server.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using BraraRen.DTO.Shared;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.User;
using Prism.Navigation;
using ReactiveUI;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.More.Dependants.Dependants
{
    public class MyDependantsViewModel : ScreenStateViewModel<List<CustomerStubDTO>>, IRefreshOnSubsequentAppearances
    {
        private readonly Lazy<IUserService> _userService;
        
        public IUserService UserService => this._userService.Value;

        /// <summary>
        /// Keyed by CustomerId, so adding a customer whose id is already present replaces the entry
        /// instead of duplicating it.
        /// </summary>
        private readonly SourceCache<CustomerStubDTO, string> _sourceCache = new SourceCache<CustomerStubDTO, string>(x => x.CustomerId);
        /// <summary>
        /// Bound in the constructor to the source cache sorted ascending by GivenName; the view
        /// reads it through Dependants.
        /// </summary>
        private readonly ReadOnlyObservableCollection<CustomerStubDTO> _dependants;
        public ReadOnlyObservableCollection<CustomerStubDTO> Dependants => this._dependants;

        public ReactiveCommand<CustomerStubDTO, Unit> EditDependantCommand { get; set; }

        public MyDependantsViewModel(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory,
            Lazy<IUserService> userService) 
            : base(loggerFactory, navigationServiceFactory)
        {
            this._userService = userService;
            
            // Editing navigates away with the chosen dependant. The pipelines below route every
            // Data change, with null turned into an empty list, into MergeResults on the captured
            // synchronization context.
            this.EditDependantCommand = this.CreateCommand<CustomerStubDTO>(this.EditDependant);
            
            //source cache and result display collection
            this._sourceCache.Connect()
                .Sort(SortExpressionComparer<CustomerStubDTO>.Ascending(a => a.GivenName))
                .Bind(out this._dependants)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(this.Disposables);
            
            //Events or states that should modify the result display
            this.WhenAnyValue(x => x.Data)
                .Select(x => x ?? new List<CustomerStubDTO>())
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(this.MergeResults)
                .DisposeWith(this.Disposables);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
        }

        protected override async Task<List<CustomerStubDTO>> GetFromCache()
        {
            var user = await this.UserService.GetCachedUserProfile();

            // Only Dependant relationships count as dependants; other linked customers are left out.
            return user.Customers.Where(x => x.RelationshipKind == CustomerRelationshipKind.Dependant).ToList();
        }

        protected override async Task<List<CustomerStubDTO>> Fetch(CancellationToken arg)
        {
            var user = await this.UserService.FetchUserProfile(false, arg);

            // Uses the same filter as GetFromCache, so cached and fetched results describe the
            // same set of customers.
            return user.Customers.Where(x => x.RelationshipKind == CustomerRelationshipKind.Dependant).ToList();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            
            // With no parameters, the page returns early, skipping both the cache edits and the
            // refresh fetch.
            if (!parameters.Any())
            {
                return;
            }

            var dependant = parameters.GetValue<CustomerStubDTO>("Dependant");

            if (dependant is not null)
            {
                // The dependant shows up or is replaced right away, before the fetch below
                // completes.
                this._sourceCache.AddOrUpdate(dependant);
            }
            
            var removeDependant = parameters.GetValue<CustomerStubDTO>("RemoveDependant");

            if (removeDependant is not null)
            {
                // Removal matches by CustomerId against the cached items; if no cached item has
                // that id, nothing is removed.
                var dependantToRemove = this._sourceCache.Items.FirstOrDefault(x => x.CustomerId == removeDependant.CustomerId);

                if (dependantToRemove is not null)
                {
                    this._sourceCache.Remove(dependantToRemove);
                }
            }
            
            // ReactiveCommand.Execute returns a cold observable, so Subscribe is what actually
            // starts the fetch.
            this.FetchCommand.Execute().Subscribe();
        }

        protected Task EditDependant(CustomerStubDTO dependant, CancellationToken cancellationToken = default)
        {
            // The dependant is passed under the "Dependant" key, the same key OnNavigatedTo reads
            // when navigation comes back here.
            return this.NavigationService.NavigateAsync("EditDependantPage", new NavigationParameters {{"Dependant", dependant}});
        }

        private void MergeResults(List<CustomerStubDTO> products)
        {
            // Compares the displayed items with the incoming list by CustomerId.
            var diff = this.Dependants.Diff(products, c => c.CustomerId, c => c.CustomerId);

            // The Apply callbacks map additions and updates to AddOrUpdate and removals to Remove,
            // all inside one Edit, so subscribers receive a single change set. For example,
            // displayed [id1, id2] and incoming [id1, id3] would update id1, remove id2 and add
            // id3.
            this._sourceCache.Edit(x =>
                diff.Apply(Dependants, (ms, p) => x.AddOrUpdate(p), (ms, m) => x.Remove(m), (ms, old, nu) => x.AddOrUpdate(nu)));
        }
    }
}
