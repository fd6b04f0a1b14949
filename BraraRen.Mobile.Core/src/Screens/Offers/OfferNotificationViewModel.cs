/*
 * Backs an offer notification dialog: the offer, a button caption chosen from its state, and
 * commands to open its website, act on it, dismiss it or close. Acting activates an unset offer or
 * finalises a completed one through the offer service. Dismissing asks for confirmation before
 * removing the offer. Every command except show-info ends in Close, which raises CloseRequested
 * and then disposes Disposables; failures inside these steps are logged, not rethrown.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using BraraRen.DTO.Offers;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Offers;
using ReactiveUI;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using CustomerApi.Shared.DTO;

namespace BraraRen.Mobile.Core.Screens.Offers
{
    public class OfferNotificationViewModel : ReactiveMarbles.Core.RxObject
    {
        private readonly ILogger _logger;
        private readonly IMobileDialogService _dialog;
        private readonly IOfferService _offerService;
        private readonly IBrowser _browser;
        private CustomerOfferDTO _data;
        private string _actionText;

        public OfferNotificationViewModel(Lazy<ILogger> loggerFactory,
            IMobileDialogService dialog,
            IOfferService offerService,
            IBrowser browser,
            CustomerOfferDTO data)
        {
            // Tags log entries with the runtime type of this instance.
            _logger = loggerFactory.Value.ForContext(GetType());
            _dialog = dialog;
            _offerService = offerService;
            _browser = browser;

            CloseCommand = ReactiveCommand.CreateFromTask(OnClose);

            DismissCommand = ReactiveCommand.CreateFromTask(OnDismiss);

            ActionCommand = ReactiveCommand.CreateFromTask(OnAction);

            ShowInfoCommand = ReactiveCommand.CreateFromTask(OnShowInfo);

            // Data and ActionText are set on the main thread 500 ms after construction, and the
            // constructor does not wait for this. Until then Data is null, which the
            // null-conditional checks in OnAction and OnClose tolerate.
            Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () =>
            {
                await Task.Delay(500);
                Data = data;

                // Unknown or null states fall to "OK"; for example "activated" gives "Got it!".
                ActionText = data.State switch
                {
                    "unset" => "Activate offer",
                    "activated" => "Got it!",
                    "completed" => "Nice one!",
                    _ => "OK"
                };
            });
        }

        public CustomerOfferDTO Data
        {
            get => _data;
            set => this.RaiseAndSetIfChanged(ref _data, value);
        }

        public ReactiveCommand<Unit, Unit> CloseCommand { get; set; }

        public ReactiveCommand<Unit, Unit> DismissCommand { get; set; }

        public ReactiveCommand<Unit, Unit> ActionCommand { get; set; }

        public ReactiveCommand<Unit, Unit> ShowInfoCommand { get; set; }

        public event EventHandler CloseRequested;

        public string ActionText
        {
            get => _actionText;
            set => this.RaiseAndSetIfChanged(ref _actionText, value);
        }

        /// <summary>
        /// Disposed by Close right after CloseRequested is raised, so anything added here is
        /// released when the dialog closes.
        /// </summary>
        public CompositeDisposable Disposables { get; } = new CompositeDisposable();

        private async Task OnShowInfo(CancellationToken canceller = default)
        {
            try
            {
                // A failure to open the site is logged and leaves the dialog open.
                await _browser.OpenAsync(Data.WebsiteUrl);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error showing offer info");
            }
        }

        private async Task OnAction(CancellationToken canceller = default)
        {
            try
            {
                // Only "unset" and "completed" call the service; "activated" or any other state
                // goes straight to Close.
                switch (Data?.State)
                {
                    case "unset":
                        await _offerService
                            .ActivateOffer(new ActivateOfferRequestDTO
                            {
                                OfferIdentifier = Data.Identifier
                            });
                        break;
                    case "completed":
                        await _offerService
                            .FinaliseOffer(new FinaliseOfferRequestDTO
                            {
                                OfferIdentifier = Data.Identifier
                            });
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error actioning offer");
            }

            // Sits outside the try, so the dialog closes even when the service call throws.
            Close();
        }

        private async Task OnClose(CancellationToken canceller = default)
        {
            // Closing a completed offer finalises it first through OnAction, which then closes the
            // dialog itself.
            if (Data?.State == "completed")
            {
                await OnAction(canceller);
            }
            else
            {
                Close();
            }
        }

        private async Task OnDismiss(CancellationToken canceller = default)
        {
            try
            {
                var shouldDismiss = await _dialog.DisplayNativeAlertAsync("Dismiss offer?",
                    "Are you sure you want to remove this offer permanently?",
                    "Remove",
                    "Keep it");

                // Only a true result removes the offer; any other answer keeps it, and the dialog
                // still closes.
                if (shouldDismiss == true)
                {
                    await _offerService.RemoveOffer(new RemoveOfferRequestDTO
                    {
                        OfferIdentifier = Data.Identifier
                    });
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error dismissing offer");
            }

            Close();
        }

        private void Close()
        {
            try
            {
                // Handlers run before disposal, while subscriptions in Disposables are still live.
                // An exception from a handler skips the disposal and is logged.
                CloseRequested?.Invoke(this, null);
                Disposables.Dispose();
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error closing offer dialog");
            }
        }
    }
    
}
