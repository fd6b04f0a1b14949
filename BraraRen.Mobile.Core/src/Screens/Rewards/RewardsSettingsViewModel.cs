/*
 * Backs the rewards settings screen with menu sections whose items run commands: emailing or
 * phoning support, opening the FAQ and terms pages in the in-app browser, going to the card-change
 * page, and opening the Stocard link externally. Platform services arrive as Lazy wrappers, so
 * each is resolved only when its command first runs. Both reactive commands must exist before
 * SetMenuItems, because the card section captures them when built.
 */
using BraraRen.Mobile.Core.Screens.More.MenuSupport;
using BraraRen.Mobile.Core.Services.Rewards;
using BraraRen.Mobile.Core.Style;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using ReactiveUI;
using Serilog;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.CommunityToolkit.Helpers;

namespace BraraRen.Mobile.Core.Screens.Rewards
{
    public class RewardsSettingsViewModel : BaseRewardsViewModel
    {
        private readonly IDialogService _dialogService;
        private readonly Lazy<IPhoneDialer> _phoneDialer;
        /// <summary>
        /// Reading Value resolves the dialer on first access and reuses it afterwards; Email and
        /// Browser below work the same way.
        /// </summary>
        public IPhoneDialer PhoneDialer => _phoneDialer.Value;
        private readonly Lazy<IEmail> _email;
        public IEmail Email => _email.Value;
        private readonly Lazy<IBrowser> _browser;
        public IBrowser Browser => _browser.Value;
        private List<MenuSectionModel> _menuItems;
        public List<MenuSectionModel> MenuItems
        {
            get => _menuItems;
            // RaiseAndSetIfChanged stores the list and raises property-changed only when the
            // reference differs.
            set => this.RaiseAndSetIfChanged(ref _menuItems, value);
        }

        public ReactiveCommand<Unit, Unit> ChangeRewardsCardCommand { get; set; }
        public ReactiveCommand<Unit, Unit> AddToStocardCommand { get; set; }

        public RewardsSettingsViewModel(Lazy<ILogger> loggerFactory,
                                Lazy<INavigationService> navigationServiceFactory,
                                Lazy<IRewardsService> rewardsServiceFactory,
                                Lazy<IPhoneDialer> phoneDialer,
                                Lazy<IEmail> email,
                                Lazy<IBrowser> browser,
                                IDialogService dialogService)
            : base(loggerFactory, navigationServiceFactory, rewardsServiceFactory)
        {
            _phoneDialer = phoneDialer;
            _email = email;
            _browser = browser;
            _dialogService = dialogService;
            // The lambda ignores its argument and returns the navigation task for the card-change
            // page.
            ChangeRewardsCardCommand = CreateCommand(_ => NavigationService.NavigateAsync("RewardsChangeNumberPage"));
            AddToStocardCommand = CreateCommand(AddToStoreCard);
            // Runs after both commands are assigned; calling it earlier would give the card menu
            // items null commands.
            SetMenuItems();
        }

        /// <summary>
        /// Builds three sections in a local list and publishes it in one assignment, so the view
        /// gets a single change notification rather than one per section.
        /// </summary>
        void SetMenuItems()
        {
            var menuItems = new List<MenuSectionModel>();

            menuItems.Add(new MenuSectionModel("", new MenuItemModel[]
            {
            new NavigationMenuItemModel
            {
                Title="Email Us",
                Icon="envelope",
                Command=new DelegateCommand(()=>Email.ComposeAsync(new Xamarin.Essentials.EmailMessage("braraRen Mobile Support Request","","support@pharmacy.example"))),
            },
            new NavigationMenuItemModel
            {
                Title="Phone",
                Icon="phone",
                Command=new DelegateCommand(()=>PhoneDialer.Open("1800555000")),
            }
            }));

            menuItems.Add(new MenuSectionModel(" ", new MenuItemModel[]
            {
            new NavigationMenuItemModel
            {
                Title="FAQs",
                Icon="book",
                ShowAllOnly=true,
                Command=new DelegateCommand(()=>FAQCommandImpl()),
            },
            new NavigationMenuItemModel
            {
                Title="Terms of Use",
                Icon="book",
                Command=new DelegateCommand(()=>TermsOfUseCommandImpl()),
            },
            }));

            menuItems.Add(new MenuSectionModel(" ", new MenuItemModel[]
            {
            new NavigationMenuItemModel
            {
                Title="Change Rewards Card",
                Icon="credit-card",
                Command=ChangeRewardsCardCommand,
            },
            new NavigationMenuItemModel
            {
                Title="Add to Stocard",
                Icon="credit-card",
                ShowAllOnly=true,
                Command=AddToStocardCommand,
            }
            }));

            MenuItems = menuItems;
        }

        async Task TermsOfUseCommandImpl()
        {
            await Browser.OpenAsync("https://pharmacy.example/legal/terms", _browserLaunchOptions);
        }

        async Task FAQCommandImpl()
        {
            await Browser.OpenAsync("https://pharmacy.example/join/rewards#faq", _browserLaunchOptions);
        }

        async Task AddToStoreCard(CancellationToken arg)
        {
            // Unlike the FAQ and terms pages, this link opens in the external browser, and its URL
            // is read from RewardsSummary when the command runs.
            await Browser.OpenAsync(RewardsSummary.AddToStocardUrl, BrowserLaunchMode.External);
        }

        /// <summary>
        /// Expression-bodied, so every access builds fresh options that read the current accent and
        /// text colours from Styles; the page opens as a sheet with its title shown.
        /// </summary>
        BrowserLaunchOptions _browserLaunchOptions => new BrowserLaunchOptions
        {
            LaunchMode = BrowserLaunchMode.SystemPreferred,
            Flags = BrowserLaunchFlags.PresentAsPageSheet,
            TitleMode = BrowserTitleMode.Show,
            PreferredToolbarColor = Styles.Instance.AppColours.Accent,
            PreferredControlColor = Styles.Instance.AppColours.TextOnPrimaryColour
        };
    }
}
