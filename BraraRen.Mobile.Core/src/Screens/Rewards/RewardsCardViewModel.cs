/*
 * Backs a dismissible rewards card that shows the customer's rewards number. Each of the card's
 * commands first raises CloseRequested so the host can dismiss it. The settings and change-number
 * commands then navigate by page name.
 */
using Prism.Navigation;

using ReactiveMarbles.Core;

using ReactiveUI;

using System;
using System.Reactive;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Screens.Rewards
{
    public class RewardsCardViewModel : RxObject
    {
        private string? _rewardsNumber;
        public INavigationService NavigationService { get;  }

        /// <summary>
        /// The empty delegate means raising the event needs no null check, even when no one has
        /// subscribed.
        /// </summary>
        public event EventHandler CloseRequested = delegate { };

        public ReactiveCommand<Unit, Unit> CloseCommand { get; }

        public ReactiveCommand<Unit, Unit>? ChangeRewardsCardCommand { get; set; }

        public ReactiveCommand<Unit, Unit>? GotoSettingsCommand { get; set; }

        public string? RewardsNumber
        {
            get => _rewardsNumber;
            // The value is stored upper-cased, so "ab12" is kept as "AB12", and a null value stays
            // null.
            set => RaiseAndSetIfChanged(ref _rewardsNumber, value?.ToUpper());
        }
        public RewardsCardViewModel(string? rewardsNumber, INavigationService navigationService)
        {
            NavigationService = navigationService;
            RewardsNumber = rewardsNumber;
            CloseCommand = ReactiveCommand.Create(() =>
            {
                CloseRequested(this, EventArgs.Empty);
            });

            // Closing happens before navigating, so the card is already dismissed when the next
            // page is pushed.
            GotoSettingsCommand = ReactiveCommand.CreateFromTask(GoToSettings);
            ChangeRewardsCardCommand = ReactiveCommand.CreateFromTask(ChangeRewardsCard);
        }

        private async Task GoToSettings()
        {
            CloseRequested(this, EventArgs.Empty);
            await NavigationService.NavigateAsync("RewardsSettingsPage");
        }

        private async Task ChangeRewardsCard()
        {
            CloseRequested(this, EventArgs.Empty);
            await NavigationService.NavigateAsync("RewardsChangeNumberPage");
        }
    }
}
