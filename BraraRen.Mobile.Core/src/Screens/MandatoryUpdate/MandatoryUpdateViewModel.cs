/*
 * Backs the mandatory update screen. During initialisation it reads the alert to show from the
 * navigation parameters and exposes it as a bindable property. It also hands out commands that
 * open a given URL in the system browser, styled with the app's colours.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BraraRen.DTO.AppVersion;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Core.AppVersion;
using BraraRen.Mobile.Core.Style;
using Prism.Common;
using Prism.Navigation;
using Serilog;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Screens.MandatoryUpdate
{
    public class MandatoryUpdateViewModel : ViewModelBase
    {
        AlertDTO _alert;
        /// <summary>
        /// The setter raises change notification only when the value differs, so the view refreshes
        /// once InitializeAsync assigns the alert.
        /// </summary>
        public AlertDTO Alert
        {
            get => _alert;
            set => RaiseAndSetIfChanged(ref _alert, value);
        }

        readonly Lazy<IAppVersionService> _appVersionService;
        public IAppVersionService AppVersionService => _appVersionService.Value;

        readonly Lazy<IBrowser> _browser;
        public IBrowser Browser => _browser.Value;

        public MandatoryUpdateViewModel(
            Lazy<ILogger> loggerFactory, 
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IAppVersionService> appVersionService,
            Lazy<IBrowser> browser)
            : base(loggerFactory, navigationServiceFactory)
        {
            _appVersionService = appVersionService;
            _browser = browser;
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            Alert = parameters.GetValue<AlertDTO>("Alert");
        }

        /// <summary>
        /// Each call creates a new command bound to the url passed in, so a view can make one per
        /// link; the browser opens as a page sheet with its title shown.
        /// </summary>
        public ICommand LaunchUrlCommand(string url) =>
            CreateCommand(async _ =>
                await Browser.OpenAsync(url, new Xamarin.Essentials.BrowserLaunchOptions(){ Flags = Xamarin.Essentials.BrowserLaunchFlags.PresentAsPageSheet, LaunchMode = Xamarin.Essentials.BrowserLaunchMode.SystemPreferred, TitleMode = Xamarin.Essentials.BrowserTitleMode.Show, PreferredControlColor = Styles.Instance.AppColours.TextOnPrimaryColour, PreferredToolbarColor = Styles.Instance.AppColours.Accent }));
    }
}
