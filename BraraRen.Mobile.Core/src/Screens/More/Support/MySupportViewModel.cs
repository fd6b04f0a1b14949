/*
 * Supplies the support menu as two MenuSectionModel groups. They are built once in the constructor
 * and published through the observable MenuItems property that the page binds to. The first,
 * untitled section holds call, email and FAQ entries that use the phone dialer, the email composer
 * and the in-app browser. The second, LEGAL, wires three reactive commands that open web pages
 * through LaunchUrl, and its footer shows the app version. Platform services are Lazy, so each is
 * resolved only when its property is first read.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.More.MenuSupport;
using BraraRen.Mobile.Core.Style;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Screens.More.Support;

public partial class MySupportViewModel : ObservableViewModelBase
{
    public IPhoneDialer PhoneDialer
    {
        get { return _phoneDialer.Value; }
    }

    public IEmail Email
    {
        get { return _email.Value; }
    }

    public IAppInfo AppInfo
    {
        get { return _appInfo.Value; }
    }

    public IBrowser Browser
    {
        get { return _browser.Value; }
    }

    public ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ViewPrivacyPolicyCommand { get; set; }
    public ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ViewTermsOfUseCommand { get; set; }
    public ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ViewCollectionStatementCommand { get; set; }

    /// <summary>
    /// The attribute generates the bindable MenuItems property with change notification. The
    /// initial empty list means a binding never sees null before SetMenuItems runs.
    /// </summary>
    [ObservableProperty] List<MenuSectionModel> _menuItems = new List<MenuSectionModel>();

    readonly Lazy<IPhoneDialer> _phoneDialer;
    readonly Lazy<IEmail> _email;
    readonly Lazy<IAppInfo> _appInfo;
    readonly Lazy<IBrowser> _browser;

    public MySupportViewModel(
        Lazy<Serilog.ILogger> loggerFactory,
        Lazy<Prism.Navigation.INavigationService> navigationServiceFactory,
        Lazy<IPhoneDialer> phoneDialer,
        Lazy<IEmail> email,
        Lazy<IAppInfo> appInfo,
        Lazy<IBrowser> browser
        )
        : base(loggerFactory, navigationServiceFactory)
    {
        _phoneDialer = phoneDialer;
        _email = email;
        _appInfo = appInfo; 
        _browser = browser;

        // The commands must be created before SetMenuItems runs, because the LEGAL entries copy
        // these property values. Building the menu first would store null commands.
        ViewTermsOfUseCommand = CreateCommand(ct => LaunchUrl("https://pharmacy.example/legal/terms", ct));
        ViewPrivacyPolicyCommand = CreateCommand(ct => LaunchUrl("https://pharmacy.example/legal/privacy", ct));
        ViewCollectionStatementCommand = CreateCommand(ct => LaunchUrl("https://pharmacy.example/legal/privacy", ct));

        SetMenuItems();
    }

    void SetMenuItems()
    {
        List<MenuSectionModel> menuItems = new List<MenuSectionModel>();

        // An empty title makes the page hide this section's header and give it zero padding.
        menuItems.Add(new MenuSectionModel("", new MenuItemModel[]
        {
            new NavigationMenuItemModel
            {
                Title = "Call Us",
                Icon = "phone",
                Command = new Prism.Commands.DelegateCommand(() =>
                {
                    PhoneDialer.Open("1800000000");
                })
            },
            new NavigationMenuItemModel
            {
                Title = "Email",
                Icon = "envelope",
                Command = new Prism.Commands.DelegateCommand(() =>
                {
                    Email.ComposeAsync(new EmailMessage("braraRen Mobile Support Request", "", "customersupport@pharmacy.example"));
                })
            },
            new NavigationMenuItemModel
            {
                Title = "FAQs",
                Icon = "info-circle",
                Command = new Prism.Commands.DelegateCommand(() =>
                {
                    // A DelegateCommand supplies no cancellation token, so the default token is
                    // passed and the browser launch cannot be cancelled.
                    LaunchUrl("https://pharmacy.example/help#faqs", default(CancellationToken));
                })
            }
        }));


        // Building the footer reads AppInfo.VersionString, so the AppInfo service is resolved
        // during construction. The text is "braraRen v" followed by that version string.
        menuItems.Add(new MenuSectionModel("LEGAL", new MenuItemModel[]
        {
            new NavigationMenuItemModel { Title = "Terms of Use", Icon = "book", Command = ViewTermsOfUseCommand },
            new NavigationMenuItemModel { Title = "Privacy Policy", Icon = "book", ShowAllOnly = true, Command = ViewPrivacyPolicyCommand },
            new NavigationMenuItemModel { Title = "Collection Statement", Icon = "book", ShowAllOnly = true, Command = ViewCollectionStatementCommand }
        }) { Footer = $"braraRen v{AppInfo.VersionString}" });

        // A new list is assigned instead of adding to the existing one, because only the property
        // setter raises the change notification the page's ItemsSource binding listens for.
        MenuItems = menuItems;
    }

    async Task LaunchUrl(string uri, CancellationToken ct)
    {
        // Opens the URI in the platform's preferred in-app browser, presented as a page sheet with
        // the title shown. The toolbar and control colours come from the shared style instance.
        await Browser.OpenAsync(
            uri,
            new BrowserLaunchOptions
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                Flags = BrowserLaunchFlags.PresentAsPageSheet,
                TitleMode = BrowserTitleMode.Show,
                PreferredToolbarColor = BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.Accent,
                PreferredControlColor = BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.TextOnPrimaryColour,
            }
        );
    }

    /// <summary>
    /// Each call creates a new command wrapping NavigateAsync for the given path. The cancellation
    /// token supplied to the command is not passed on to navigation.
    /// </summary>
    public ICommand NavigateToCommand(string path)
    {
        return CreateCommand(_ => NavigationService.NavigateAsync(path));
    }
}
