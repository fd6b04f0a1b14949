/*
 * Backs the detail view of a single customer offer and carries out the offer's action. The view
 * binds to Offer and its numbered instructions. ActionCommand runs ExecuteAction, which dispatches
 * on the action kind and, for interactive offers, on the offer state. Most branches raise
 * CloseRequested through CloseCommand, and some also activate or finalise the offer or open a URL
 * or page. After the switch the optional callback receives the offer, which may be a refreshed
 * copy. Any exception is logged and the callback is then skipped.
 */
using CustomerApi.Shared.DTO;
using BraraRen.DTO.Offers;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Offers;

using Prism.Navigation;

using ReactiveMarbles.Core;

using ReactiveUI;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Screens.Rewards
{
    public class RewardsOfferViewModel : RxObject
    {
        private CustomerOfferDTO _offer;
        private Action<CustomerOfferDTO>? _onOfferActioned;

        protected Serilog.ILogger Logger { get; }

        public INavigationService NavigationService { get; }

        public IOfferService OfferService { get; }

        /// <summary>
        /// Resolved from the Prism container on every access rather than stored.
        /// </summary>
        public IBrowser Browser => Prism.PrismApplicationBase.Current.Container.Resolve<IBrowser>();

        public CustomerOfferDTO Offer
        {
            get => _offer;
            set
            {
                _offer = value;
                // Replacing the offer raises a change notification, so a refreshed offer from
                // ExecuteAction updates the bound view.
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Numbering is 1-based: instructions ["A", "B"] become (1, "A") and (2, "B"). A null list
        /// yields an empty list.
        /// </summary>
        public List<OfferInstruction> Instructions => Offer.Instructions?
            .Select((instruction, index) => new OfferInstruction(index + 1, instruction))
            .ToList() ?? new List<OfferInstruction>();

        public event EventHandler CloseRequested = delegate { };

        public ReactiveCommand<Unit, Unit> CloseCommand { get; }

        public ReactiveCommand<Unit, Unit> ActionCommand { get; }

        public ReactiveCommand<Unit, Unit> OpenWebsiteUrlCommand { get; }

        public RewardsOfferViewModel(
            Serilog.ILogger logger,
            INavigationService navigationService,
            IOfferService offerService,
            CustomerOfferDTO offer,
            Action<CustomerOfferDTO>? onOfferActioned = null)
        {
            _onOfferActioned = onOfferActioned;
            Logger = logger.ForContext<RewardsOfferViewModel>();
            NavigationService = navigationService;
            OfferService = offerService;
            Offer = offer;
            CloseCommand = ReactiveCommand.Create(() =>
            {
                CloseRequested(this, EventArgs.Empty);
            });
            ActionCommand = ReactiveCommand.CreateFromTask(ExecuteAction);
            OpenWebsiteUrlCommand = ReactiveCommand.CreateFromTask(OpenWebsiteUrl);

        }

        private async Task OpenWebsiteUrl()
        {
            // Does nothing when the offer has no website URL.
            if (!string.IsNullOrEmpty(Offer.WebsiteUrl))
            {
                await Browser.OpenAsync(Offer.WebsiteUrl);
            }
        }

        private async Task ExecuteAction()
        {
            try
            {
                switch (Offer.Action.Kind)
                {
                    // This case is listed before the plain "unset" case below, so an interactive
                    // offer with kind "unset" is handled by its state and everything else with
                    // that kind just closes.
                    case "unset" when Offer.IsInteractive:
                        switch (Offer.State)
                        {
                            case "unset":
                                {
                                    // Activates the offer, then fetches the full offer list again
                                    // to pick up the server's new state for this identifier.
                                    await OfferService.ActivateOffer(new ActivateOfferRequestDTO
                                        {
                                            OfferIdentifier = Offer.Identifier,
                                        });

                                    var refreshed = (await OfferService.GetOffers(new GetOffersRequestDTO())).Offers
                                        .FirstOrDefault(o => o.Identifier == Offer.Identifier);

                                    // If the offer is no longer in the list after activation, the
                                    // view closes instead of keeping the old data.
                                    if (refreshed != null)
                                    {
                                        Offer = refreshed;
                                    }
                                    else
                                    {
                                        // A ReactiveCommand's Execute returns a cold observable.
                                        // Without Subscribe the close would never run.
                                        CloseCommand.Execute().Subscribe();
                                    }
                                    break;
                                }
                            case "completed":
                                // A completed offer is finalised on the server and the view then
                                // closes.
                                await OfferService.FinaliseOffer(new FinaliseOfferRequestDTO
                                    {
                                        OfferIdentifier = Offer.Identifier,
                                    });
                                CloseCommand.Execute().Subscribe();
                                break;
                            default:
                                CloseCommand.Execute().Subscribe();
                                break;
                        }
                        break;
                    case "unset":
                        CloseCommand.Execute().Subscribe();
                        break;
                    case "launch_url":
                        CloseCommand.Execute().Subscribe();
                        // The view closes first and the code waits 500 ms before opening the
                        // browser, so the dismissal starts before the external browser takes over.
                        await Task.Delay(500);
                        await Browser.OpenAsync(Offer.Action.Parameter);
                        break;
                    case "navigate":
                        CloseCommand.Execute().Subscribe();
                        // The action's parameter is passed to NavigateWithQueryStringAsync as a
                        // navigation string.
                        await NavigationService.NavigateWithQueryStringAsync(Offer.Action.Parameter);
                        break;

                    case "none":
                        CloseCommand.Execute().Subscribe();
                        break;

                    default:
                        // An unknown kind only logs a warning and does not close the view, but the
                        // callback below still runs.
                        Logger.Warning("Unknown offer action kind: {Kind}", Offer.Action.Kind);
                        break;
                }

                // Receives the current Offer, which is the refreshed copy when activation found it
                // again.
                _onOfferActioned?.Invoke(Offer);
            }
            catch(Exception ex)
            {
                // Failures from the service, navigation or browser are logged here and are not
                // rethrown, and the callback is skipped.
                Logger.Error(ex, "Offer action failed");
            }
        }

        public record OfferInstruction(int Index, string? Instruction);
    }
}
