/*
 * Loads the customer's order history into view-model state for the purchase history page and
 * handles the choice of a purchase. Fetch moves State from Fetching to Success or Error and fills
 * Purchases; both raise change notifications that the page observes. It runs once on
 * initialization and again through FetchCommand. Choosing a purchase opens its digital receipt
 * when it has one: on Android the PDF is downloaded and opened through the launcher, and elsewhere
 * the URL opens in a browser sheet. Otherwise a purchase with a store id opens the order details
 * page modally, and any other purchase only shows a toast.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using BraraRen.DTO.Order;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.More.OrderHistory.Models;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Style;
using Prism.Navigation;
using ReactiveUI;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Screens.More.OrderHistory
{
    public class MyPurchaseHistoryViewModel : ViewModelBase, IRefreshOnSubsequentAppearances
    {
        /// <summary>
        /// Each service is resolved only when its property below is first read.
        /// </summary>
        private readonly Lazy<IOrderService> _orderService;
        private readonly Lazy<IBrowser> _browser;
        private readonly Lazy<ILauncher> _launcher;
        private readonly Lazy<IFileSystem> _fileSystem;
        private readonly Func<MobileHttpClient> _httpClientFactory;
        public IOrderService OrderService => _orderService.Value;
        public IBrowser Browser => _browser.Value;
        public ILauncher Launcher => _launcher.Value;
        public IFileSystem FileSystem => _fileSystem.Value;

        #region Observables

        private ScreenState _state;

        public ScreenState State
        {
            get => _state;
            set => this.RaiseAndSetIfChanged(ref _state, value);
        }


        private System.Collections.Generic.List<CustomerPurchaseSummaryModel>? _purchases;

        public System.Collections.Generic.List<CustomerPurchaseSummaryModel>? Purchases
        {
            get => _purchases;
            set => this.RaiseAndSetIfChanged(ref _purchases, value);
        }

        #endregion
        
        public ReactiveCommand<Unit, Unit> FetchCommand { get; set; }
        public ReactiveCommand<CustomerPurchaseSummaryModel, Unit> PurchaseSelectedCommand { get; set; }

        public MyPurchaseHistoryViewModel(Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IOrderService> orderService,
            Lazy<IBrowser> browser,
            Lazy<ILauncher> launcher,
            Lazy<IFileSystem> fileSystem,
            Func<MobileHttpClient> httpClientFactory) : base(loggerFactory, navigationServiceFactory)
        {
            _orderService = orderService;
            _browser = browser;
            _launcher = launcher;
            _fileSystem = fileSystem;
            _httpClientFactory = httpClientFactory;
            FetchCommand = CreateCommand(Fetch);
            // The command's lambda receives the item first, so the arguments are swapped to fit
            // the token-first signature of PurchaseSelected.
            PurchaseSelectedCommand = CreateCommand<CustomerPurchaseSummaryModel>((vm, ct) => PurchaseSelected(ct, vm));
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // Not awaited, so initialization finishes while the fetch goes on. Fetch records its
            // own failures in State.
            Fetch().FireAndForgetSafeAsync();
        }

        public async Task Fetch(CancellationToken arg = new())
        {
            State = ScreenState.Fetching;
            
            try
            {
                var purchasesTask = OrderService.GetOrderHistory(CancellationToken.None);
                
                //The below was done because fetching order history is insanely quick
                //and it causes the page flickering which looks bad
                //to patch this up, i have introduced a small delay
                //so the page will look like it's actually loading something
                var delayTask = Task.Delay(TimeSpan.FromSeconds(1));
                // WhenAll waits for both tasks, so the state changes no sooner than one second
                // after Fetching. A 200 ms response switches at about 1 s, and a 3 s response at
                // about 3 s. A failed request also waits out the delay before its exception is
                // rethrown here.
                await Task.WhenAll(purchasesTask, delayTask);

                // A null result or a null Purchases list throws here and ends in the Error branch,
                // like any other failure.
                Purchases = purchasesTask.Result!.Purchases
                    .Select(x => new CustomerPurchaseSummaryModel(x))
                    .ToList();
                State = ScreenState.Success;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Couldn't fetch order history");
                State = ScreenState.Error;
            }
        }

        /// <summary>
        /// The branches are checked in order. A receipt URL wins even when StoreId is also set, and
        /// a purchase with neither only gets a toast.
        /// </summary>
        public async Task PurchaseSelected(CancellationToken canceller, CustomerPurchaseSummaryModel vm)
        {
            if (vm.DigitalReceiptUrl != null)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    await ViewDigitalReceiptViaLauncher(vm);
                }
                else
                {
                    await ViewDigitalReceiptViaBrowser(vm.DigitalReceiptUrl);
                }

                return;
            }

            if (!string.IsNullOrEmpty(vm.StoreId))
            {
                try
                {
                    // Fetching makes the page show its spinner during navigation. The finally
                    // block puts back Success whether navigation finished or threw, so the list
                    // returns in both cases.
                    State = ScreenState.Fetching;
                    TryShowToast("Fetching order details...");
                    await NavigationService.NavigateAsync("OrderDetailsPage", new NavigationParameters
                    {
                        { "PurchaseId", vm.PurchaseId },
                        { "StoreId", vm.StoreId },
                        { "IsSubmission", false }
                    }, useModalNavigation: true);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Couldn't find order details");
                    TryShowToast("Failed to find order details");
                }
                finally
                {
                    State = ScreenState.Success;
                }

                return;
            }

            TryShowToast("Order details unavailable");
        }

        private Task ViewDigitalReceiptViaBrowser(string url)
        {
            var browserLaunchOptions = new BrowserLaunchOptions
            {
                Flags = BrowserLaunchFlags.PresentAsPageSheet,
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                TitleMode = BrowserTitleMode.Hide,
                PreferredToolbarColor = BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.Accent,
                PreferredControlColor = Color.White,
            };

            // Opens as a page sheet with the title hidden and the toolbar in the app's accent
            // colour.
            return Browser.OpenAsync(url, browserLaunchOptions);
        }

        private async Task ViewDigitalReceiptViaLauncher(CustomerPurchaseSummaryModel vm)
        {
            // The file name comes from PurchaseId, so opening the same receipt again overwrites
            // the earlier download; purchase 42 is saved as receipt-42.pdf.
            var filePath = await DownloadPdfFileAsync(vm.DigitalReceiptUrl, $"receipt-{vm.PurchaseId}.pdf");

            // When the save failed, the path is null and the alert has already been shown, so
            // nothing is opened.
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
            {
                return;
            }

            await Launcher.OpenAsync(new OpenFileRequest
            {
                File = new ReadOnlyFile(filePath),
            });
        }
        
        private async Task<string?> DownloadPdfFileAsync(string url, string fileName)
        {
            var filePath = Path.Combine(FileSystem.AppDataDirectory, "digital-receipts", fileName);
            var httpClient = _httpClientFactory();
            // The download is outside the try, so network and HTTP errors go to the caller instead
            // of the alert below. Only failures to create the folder or write the file are
            // reported there.
            var pdf = await httpClient.GetByteArrayAsync(url);
            
            try
            {
                // CreateDirectory does nothing when the folder already exists, so repeated
                // downloads need no existence check.
                Directory.CreateDirectory(Path.GetDirectoryName(filePath)!);
                await File.WriteAllBytesAsync(filePath, pdf);
                return filePath;
            }
            catch (Exception e)
            {
                await Application.Current.MainPage.DisplayAlert("Error", e.Message, "Ok");
            }

            return null;
        }
    }
}
