/*
 * Holds state for the tab host: it keeps the total quantity of items in the current order in an
 * observable count that the page shows as a badge. It also runs actions against whichever tab view
 * model has a given type, using the list the page assigns after building its tabs. Failures in
 * those actions are logged and not rethrown.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DynamicData;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Order;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Prism.Navigation;
using Serilog;

namespace BraraRen.Mobile.Core.Screens
{
    public partial class BraraRenTabHostViewModel : ObservableViewModelBase
    {
        private readonly Lazy<IOrderService> _orderService;
        public IOrderService OrderService => _orderService.Value;

        public IEnumerable<ViewModelBase> TabbedViewModels { get; set; }

        /// <summary>
        /// The source generator turns this field into an OrderItemsCount property that raises
        /// change notifications, which the page's badge subscription watches.
        /// </summary>
        [ObservableProperty]
        private int _orderItemsCount;

        public BraraRenTabHostViewModel(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory, Lazy<IOrderService> orderService) 
            : base(loggerFactory, navigationServiceFactory)
        {
            _orderService = orderService;

            // Sums item quantities: quantities 2 and 3 give 5, while a null order or null item
            // list gives 0. Results are posted to the synchronization context captured when the
            // constructor runs.
            this.WhenAnyValue(x => x.OrderService.CurrentOrder)
                .Select(x => x?.OrderItems?.Sum(x => x.Quantity) ?? 0)
            .ObserveOn(SynchronizationContext.Current)
            .Subscribe(x =>
            {
                OrderItemsCount = x;
            })
            .DisposeWith(Disposables);
        }

        /// <summary>
        /// Runs the action on the first tab view model of the requested type and does nothing if
        /// none matches. If the page has not yet assigned TabbedViewModels, OfType throws inside
        /// the try and the error is logged along with the description.
        /// </summary>
        public async Task ExecuteAgainstViewModel<TViewModel>(
            string description,
            Func<TViewModel, Task> action) where TViewModel : ViewModelBase
        {
            try
            {
                var viewModel = TabbedViewModels.OfType<TViewModel>().FirstOrDefault();

                if (viewModel != null)
                {
                    await action(viewModel);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to execute action {Description} against {ViewModelType}", description, typeof(TViewModel).Name);
            }
        }
    }
}
