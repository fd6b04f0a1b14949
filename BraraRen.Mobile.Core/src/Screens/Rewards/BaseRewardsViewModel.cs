/*
 * Loads the customer's cached rewards summary into a bindable property when the screen
 * initializes, so derived rewards screens start with the current loyalty programme data. The
 * rewards service is held as a Lazy and is only resolved on first use, during InitializeAsync. The
 * summary can only be read after the base initialization has finished.
 */
using BraraRen.DTO.Rewards;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Rewards;

using Prism.Navigation;

using System;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Screens.Rewards
{
    public class BaseRewardsViewModel : ViewModelBase
    {
        private readonly Lazy<IRewardsService> _rewardsServiceFactory;
        /// <summary>
        /// Reading this property forces the Lazy factory to resolve the service. Keep it out of the
        /// constructor so the service is not resolved before it is needed.
        /// </summary>
        protected IRewardsService _rewardsService => _rewardsServiceFactory.Value;
        private CustomerLoyaltyProgramDTO? _rewardsSummary;

        public CustomerLoyaltyProgramDTO? RewardsSummary
        {
            get => _rewardsSummary;
            // RaiseAndSetIfChanged raises a change notification only when the new summary differs,
            // so bindings refresh once per real update.
            set => RaiseAndSetIfChanged(ref _rewardsSummary, value);
        }

        public BaseRewardsViewModel(
            Lazy<Serilog.ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IRewardsService> rewardsServiceFactory)
            : base(loggerFactory, navigationServiceFactory)
        {
            _rewardsServiceFactory = rewardsServiceFactory;
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // The base initialization runs before the summary fetch, so any setup done there is in
            // place first.
            await base.InitializeAsync(parameters);

            var customerLoyaltyProgramRes = await _rewardsService.GetCachedRewardsSummary();
            RewardsSummary = customerLoyaltyProgramRes.RewardsSummary;
        }
    }

}
