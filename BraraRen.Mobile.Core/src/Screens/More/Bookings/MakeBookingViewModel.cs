/*
 * Backs the booking web view. On initialisation it loads a landing URL, a completion pattern and a
 * selector string from cached dynamic values. On each navigation it tests the target URL against
 * the pattern. A match sets BookingDetected and, in development builds, shows a toast with the
 * booking and site ids.
 */
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Core.DynamicValue;
using BraraRen.Mobile.Core.Services.User;
using Prism.Navigation;
using Serilog;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Axemasta.SuperWebView;
using System.Text.RegularExpressions;

namespace BraraRen.Mobile.Core.Screens.More.Bookings;

public class MakeBookingViewModel : ViewModelBase
{
    private readonly Lazy<IUserService> _userService;
    private readonly Lazy<IDynamicValueService> _dynamicValueService;

    private string _webViewUrl;
    private bool _bookingDetected;

    public string WebViewUrl
    {
        get => _webViewUrl;
        set => RaiseAndSetIfChanged(ref _webViewUrl, value);
    }

    public Regex SuccessfulBookingRegex { get; set; }

    public string RemoveBraraRenSignupCtaSelector { get; set; }

    public bool BookingDetected
    {
        get => _bookingDetected;
        set => RaiseAndSetIfChanged(ref _bookingDetected, value);
    }

    public IUserService UserService => _userService.Value;

    public IDynamicValueService DynamicValueService => _dynamicValueService.Value;

    public MakeBookingViewModel(
        Lazy<ILogger> loggerFactory,
        Lazy<INavigationService> navigationServiceFactory,
        Lazy<IUserService> userService,
        Lazy<IDynamicValueService> dynamicValueService
    ) : base(loggerFactory, navigationServiceFactory)
    {
        _userService = userService;
        _dynamicValueService = dynamicValueService;
    }

    public override async Task InitializeAsync(INavigationParameters parameters)
    {
        await base.InitializeAsync(parameters);

        var bookingUrl = await DynamicValueService.GetCachedDynamicValue("BookingsLandingUrl");
        // The URL is published before the regex exists, so navigations raised by the first load
        // can arrive while SuccessfulBookingRegex is still null.
        WebViewUrl = bookingUrl;

        var successRegex = await DynamicValueService.GetCachedDynamicValue("BookingsCompletedRegex");
        // The Regex constructor throws if the stored value is null or not a valid pattern, which
        // fails initialisation here.
        SuccessfulBookingRegex = new Regex(successRegex);

        var selector = await DynamicValueService.GetCachedDynamicValue("BookingsRemoveBraraRenSignupCTASelector");
        RemoveBraraRenSignupCtaSelector = selector;
    }

    public async void Navigating(object sender, SuperWebNavigatingEventArgs e)
    {
        Logger.Information("Bookings Webview Navigating to {Url}", e.Url);

        var regex = SuccessfulBookingRegex;
        // Navigations that happen before InitializeAsync has built the regex are logged but not
        // checked.
        if (regex == null)
        {
            return;
        }

        var match = regex.Match(e.Url);
        if (match.Success)
        {
            await HandleSuccessfulBooking(e, match);
        }
    }

    private Task HandleSuccessfulBooking(SuperWebNavigatingEventArgs e, Match match)
    {
        BookingDetected = true;

        // The deferral is completed straight after the group reads, so the navigation is not held
        // back.
        var deferral = e.GetDeferral();

        // Named groups that are absent from the pattern or did not take part in the match yield
        // empty strings rather than throwing.
        string bookingId = match.Groups["booking_id"].Value;
        string siteId = match.Groups["site_id"].Value;
        string code = match.Groups["code"].Value;

        deferral.Complete();

        if (App.IsDevelopmentBuild)
        {
            TryShowToast($"Detected booking with id {bookingId} at site with id {siteId}");
        }

        return Task.CompletedTask;
    }
}
