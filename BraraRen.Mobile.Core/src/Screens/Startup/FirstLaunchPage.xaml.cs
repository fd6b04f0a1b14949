/*
 * Builds the first-launch screen in code: a white grid with two corner images and a centred stack
 * holding a logo, a "Get Started" button bound to the view model's command, and a welcome label.
 * When the page is built, the stack's children fade in one after another, and the label
 * cross-fades whenever the view model's WelcomeMessage changes. On Android, once the command
 * starts executing, a flag is set so that the next OnAppearing disables the button for two
 * seconds. Tapping the logo in development builds opens a picker of registered pages and navigates
 * to the chosen one.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Microsoft.Extensions.DependencyInjection;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Services.Core.DebugContent;
using BraraRen.Mobile.Core.Style;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using Grid = Xamarin.Forms.Grid;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace BraraRen.Mobile.Core.Screens.Startup
{
    public class FirstLaunchPage : BasePage<FirstLaunchViewModel>
    {
        Label welcomeMessageLabel;
        Button getStartedButton;

        /// <summary>
        /// Set only on Android, when GetStartedCommand starts executing. OnAppearing reads and
        /// clears it, so each execution locks the button on one reappearance only.
        /// </summary>
        bool waitingForLoginResult;

        public FirstLaunchPage(FirstLaunchViewModel viewModel, Style.IStyles styles) : base(viewModel, styles)
        {
            Page.SetUseSafeArea(this, true);

            SetContent();

            if (IsAndroid)
            {
                // The subscription is disposed with the view model's Disposables, so it lives as
                // long as the view model rather than the page.
                viewModel.GetStartedCommand.IsExecuting.Where(x => x)
                    .Subscribe(_ => waitingForLoginResult = true)
                    .DisposeWith(viewModel.Disposables);
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (waitingForLoginResult)
            {
                waitingForLoginResult = false;

                // Keeps repeat taps out for two seconds after the page reappears following a
                // command run.
                getStartedButton.IsEnabled = false;
                await Task.Delay(TimeSpan.FromSeconds(2));
                getStartedButton.IsEnabled = true;
            }
        }

        private void SetContent()
        {
            BackgroundColor = Color.White;


            var g = new Grid
            {
                RowSpacing = 0,
                Children =
                {
                    new CachedImage
                    {
                        Aspect = Aspect.AspectFit,
                        Margin = new Thickness(20, 0, 20, 0).Multiply(Styles.FontSizeMultiplier),
                        Source = Images.Named("twcm-cnr-top-right")
                    }.Right().Top().Height(150).Row(0),
                    new CachedImage
                    {
                        Aspect = Aspect.AspectFit,
                        Margin = new Thickness(20, 20, 20, 0).Multiply(Styles.FontSizeMultiplier),
                        Source = Images.Named("twcm-cnr-bottom-left")
                    }.Left().Bottom().Height(150).Row(0).Assign(out View bl),
                    new StackLayout
                    {
                        Spacing = 15 * Styles.FontSizeMultiplier,
                        Children =
                        {
                            new CachedImage
                            {
                                // The tap handler discards the task returned by GoToAny.
                                Aspect = Aspect.AspectFit,
                                Source = Images.FirstLaunchLogo
                            }.Center().Bottom().Width(230).Height(100).Margins(0, 0, 0, 20).Assign(out View imgView)
                            .TapGesture(gr => gr.Tapped += (sender, args) => GoToAny()),
                            new Button
                            {
                                Command = ViewModel.GetStartedCommand,
                                Text = "Get Started",
                            }.Assign(out getStartedButton).AsyncWrapped(false, IsAndroid ? TimeSpan.FromSeconds(5) : null).FillHorizontal(),
                            new Label
                            {
                                Text = ViewModel.WelcomeMessage,
                                FontSize = 18,
                                FontFamily = "Bold",
                            }.TextCenter().Center().Assign(out welcomeMessageLabel)
                        },
                        Padding = new Thickness(30, 20, 30, 40).Multiply(BraraRen.Mobile.Core.Style.Styles.FontSizeMultiplier)
                    }.Center().Row(0).Assign(out StackLayout sl)
                }
            }.FillExpand();

            Content = g;

            // Stagger is given 0.05 as its spacing, a setup step that drops each child to opacity
            // 0.25, and an animation that fades it back to 1 over 250 ms.
            sl.Children.Stagger(0.05,
                (view, i) => view.FadeTo(1, 250),
                (view, i) => view.Opacity = 0.25);

            // The inequality check filters out values that already match the label, such as the
            // WelcomeMessage set on the label at build time, so no fade plays for it.
            this.WhenAnyValue(x => x.ViewModel.WelcomeMessage)
                .Select(x => welcomeMessageLabel.Text != x)
                .Where(x => x)
                .SelectMany(async s =>
                {
                    await welcomeMessageLabel.FadeTo(0, 250);
                    // Reads ViewModel.WelcomeMessage again instead of using the emitted value,
                    // which is only the true flag, so the label gets the message current after the
                    // fade-out.
                    welcomeMessageLabel.Text = ViewModel.WelcomeMessage;
                    await welcomeMessageLabel.FadeTo(1, 250);

                    return s;
                })
                .Subscribe();
        }

        public async Task GoToAny()
        {
            // Outside development builds the tap does nothing.
            if (App.IsDevelopmentBuild)
            {
                var container = ((App)Application.Current).Container;
                // Keeps registrations whose implementation derives from ContentPage and lacks
                // HideFromGotoAttribute. Within each full type name, it keeps the one with the
                // highest FactoryRegistrationOrder, so a page registered twice is listed once.
                var screens = container
                    .GetServiceRegistrations()
                    .Where(x => x.ImplementationType?.IsSubclassOf(typeof(ContentPage)) ?? false)
                    .Where(x => x.ImplementationType.GetCustomAttribute<HideFromGotoAttribute>() == null)
                    .GroupBy(x => x.ImplementationType.FullName)
                    .Select(x => x.OrderByDescending(y => y.FactoryRegistrationOrder).First())
                    .ToList();

                var pageService = container.GetService<IPageDialogService>();

                // Stays empty when the chosen entry has no ServiceType or no implementation name,
                // and then no navigation happens.
                string where = "";

                var selected = await pageService.Choose("where to?", screens,
                    x => x.ImplementationType.Name);

                if (selected.ServiceType != null)
                {
                    where = selected.ImplementationType?.Name;
                }

                if (!string.IsNullOrWhiteSpace(where))
                    await container.GetService<INavigationService>().NavigateAsync(where);
            }
        }
    }
}
