/*
 * Shows the user's bookings as either upcoming or past, depending on Mode. Results from the
 * GetFromCache and Fetch overrides arrive through Data and are merged into a source cache keyed by
 * booking id. A DynamicData pipeline then filters that cache by status for the current mode, sorts
 * it and binds the outcome to Bookings. Two commands open a browser: one at a landing URL for new
 * bookings, the other at a booking's management page when that booking may be changed. Popping
 * back to this screen starts a refetch.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Aggregation;
using DynamicData.Binding;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.More.Bookings.Extensions;
using BraraRen.Mobile.Core.Screens.More.Bookings.Models;
using BraraRen.Mobile.Core.Screens.Abstractions.Markers;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Style;
using Newtonsoft.Json;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Colour = System.Drawing.Color;
using Styles = BraraRen.Mobile.Core.Style.Styles;
using CustomerApi.Shared.DTO;
using BraraRen.Mobile.Core.Services.Bookings;
using BraraRen.Mobile.Core.Services.Core.DynamicValue;
using BraraRen.DTO.Bookings;

namespace BraraRen.Mobile.Core.Screens.More.Bookings
{
    public class MyBookingsViewModel : ScreenStateViewModel<GetBookingsResponseDTO>, IEarlyModalPopListener, IRefreshOnSubsequentAppearances
    {
        private readonly Lazy<IBookingService> _bookingService;
        private readonly Lazy<IBrowser> _browser;
        private readonly Lazy<IDynamicValueService> _dynamicValueService;

        public IBookingService BookingService => _bookingService.Value;

        public IBrowser Browser => _browser.Value;

        public IDynamicValueService DynamicValueService => _dynamicValueService.Value;

        public MyBookingsViewModel(
            Lazy<Serilog.ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IBookingService> bookingService,
            Lazy<IBrowser> browser,
            Lazy<IDynamicValueService> dynamicValueService
        )
            : base(
                loggerFactory,
                navigationServiceFactory
            )
        {
            _bookingService = bookingService;
            _browser = browser;
            _dynamicValueService = dynamicValueService;

            NewBookingCommand = CreateCommand(NewBooking);
            ModifyBookingCommand = this.CreateCommand<CustomerBookingDTO>(ModifyBooking);

            // Each change of Mode produces a new predicate, and Filter then re-evaluates every
            // cached booking against it.
            var landingPageFilter = this.WhenAnyValue(x => x.Mode).Select(StatusFilter);

            // In Main mode the sort key is the appointment time ascending, and bookings without a
            // time take long.MinValue so they come first. In other modes the timestamp is negated
            // so the newest comes first, and a missing time takes long.MaxValue so it comes last.
            // For example, in History the timestamps 100 and 200 become -100 and -200, which puts
            // 200 first. Bookings with equal keys are ordered by BookingId descending.
            _sourceCache
                .Connect()
                .Filter(landingPageFilter)
                .Sort(
                    SortExpressionComparer<CustomerBookingDTO>
                        .Ascending(a => Mode switch
                        {
                            BookingsScreenMode.Main => a.BookingAppointmentAt?.ToUnixTimeSeconds() switch
                            {
                                var ts when ts == null => long.MinValue,
                                var ts => ts
                            },
                            _ => a.BookingAppointmentAt?.ToUnixTimeSeconds() switch
                            {
                                var ts when ts == null => long.MaxValue,
                                var ts => -ts
                            },
                        })
                        .ThenByDescending(a => a.BookingId)
                )
                .Bind(out _bookings)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposables);

            // A null Data is replaced by an empty response, so MergeResults always receives an
            // object. Edits run on the synchronization context captured at construction, which is
            // where the bound Bookings collection changes.
            this.WhenAnyValue(x => x.Data)
                .Select(x => x ?? new GetBookingsResponseDTO())
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(MergeResults)
                .DisposeWith(Disposables);
        }
        
        /// <summary>
        /// The cache is keyed by BookingId, so incoming bookings that share an id occupy a single
        /// entry.
        /// </summary>
        private readonly SourceCache<CustomerBookingDTO, string> _sourceCache = new(x => x.BookingId);
        
        /// <summary>
        /// Selects both the status filter and the sort direction used by the pipeline in the
        /// constructor.
        /// </summary>
        [Reactive] public BookingsScreenMode Mode { get => _mode; set => this.RaiseAndSetIfChanged(ref _mode, value); }
        private BookingsScreenMode _mode;

        public ReactiveCommand<Unit, Unit> NewBookingCommand { get; set; }
        
        public ReactiveCommand<CustomerBookingDTO, Unit> ModifyBookingCommand { get; set; }
        
        private readonly ReadOnlyObservableCollection<CustomerBookingDTO> _bookings;
        public ReadOnlyObservableCollection<CustomerBookingDTO> Bookings => _bookings;

        private async Task NewBooking(CancellationToken canceller)
        {
            try
            {
                // If looking up the URL or opening the browser throws, the catch below logs the
                // error and shows a toast instead of faulting the command.
                var bookingUrl = await DynamicValueService.GetCachedDynamicValue("BookingsLandingUrl");

                await Browser.OpenAsync(bookingUrl, new BrowserLaunchOptions
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    TitleMode = BrowserTitleMode.Show,
                    PreferredToolbarColor = (Colour)Styles.Instance.AppColours.Accent,
                    PreferredControlColor = (Colour)Styles.Instance.AppColours.TextOnPrimaryColour,
                });
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to open bookings url");
                TryShowToast("Failed to open bookings url");
            }
        }

        private async Task ModifyBooking(CustomerBookingDTO booking, CancellationToken canceller)
        {
            if (BookingsExtensions.CanManageBooking(booking.Status, booking.BookingAppointmentAt) && booking.BookingManagementUrl is {} booking_management_url && Uri.TryCreate(booking_management_url, UriKind.Absolute, out var _) && booking_management_url.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
            {
                await Browser.OpenInEmbeddedBrowserAsync(booking.BookingManagementUrl);
            }
            else
            {
                // Development builds add the appointment time and URL to the toast to help explain
                // why the booking was refused.
                if (App.IsDevelopmentBuild)
                {
                    TryShowToast($"This booking cannot be modified.\r\n\r\n" + $"time: {booking.BookingAppointmentAt?.ToLocalTime()}\r\n" + $"url: {booking.BookingManagementUrl}");
                }
                else
                {
                    TryShowToast($"This booking cannot be modified.");
                }
            }
        }
        
        /// <summary>
        /// Supplies the stored bookings response from the booking service.
        /// </summary>
        protected override Task<GetBookingsResponseDTO> GetFromCache()
        {
            return BookingService.GetCachedBookings();
        }

        /// <summary>
        /// Supplies a fresh bookings response from the service, passing on the cancellation token.
        /// </summary>
        protected override Task<GetBookingsResponseDTO> Fetch(CancellationToken canceller)
        {
            return BookingService.FetchBookings(canceller);
        }

        public void MergeResults(GetBookingsResponseDTO data)
        {
            // The diff is matched by BookingId on both the cached and the incoming side.
            var diff = _sourceCache.Items.Diff(data.Bookings, booking => booking.BookingId, booking => booking.BookingId);
            // Changes are applied inside one Edit as adds, updates and removes, rather than by
            // clearing and refilling the cache, so that the cache ends up matching the incoming
            // bookings.
            _sourceCache.Edit(c => diff.Apply(c.Items, (_, b) => c.AddOrUpdate(b), (_, b) => c.Remove(b), (_, _, nu) => c.AddOrUpdate(nu)));
        }

        public void OnPoppingTo(INavigationParameters parameters)
        {
            // ReactiveCommand.Execute does nothing until it is subscribed to, so the empty
            // Subscribe is what actually starts the refetch.
            FetchCommand.Execute().Subscribe();
        }
        
        /// <summary>
        /// Main mode keeps only "scheduled" bookings, and History keeps "completed" or "cancelled"
        /// ones. Any other status, or any other mode, is filtered out. For example, a "cancelled"
        /// booking appears only when Mode is History.
        /// </summary>
        private Func<CustomerBookingDTO, bool> StatusFilter(BookingsScreenMode mode)
        {
            bool x(CustomerBookingDTO booking)
            {
                if ((booking.Status == "scheduled" && mode == BookingsScreenMode.Main) ||
                    ((booking.Status == "completed" || booking.Status == "cancelled") && mode == BookingsScreenMode.History))
                {
                    return true;
                }
                return false;
            }
            return x;
        }

    }
}
