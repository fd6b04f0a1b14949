/*
 * Horizontal header that shows the app logo followed by three hidden debug buttons: Go to, Pop and
 * Back. In development builds, tapping the logo reveals them. The constructor stores the view
 * model before building the children, because Pop and Back take their commands from it.
 * ToggleDebugDisplay fades every child after the logo in or out. GoToAny lists the container's
 * page registrations in a chooser and navigates to the picked page by its class name.
 */
using CustomerApi;
using DryIoc;
using FFImageLoading.Forms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Style;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Prism;
using Prism.Navigation;
using Prism.Services;

namespace BraraRen.Mobile.Core.Services.Core.DebugContent
{
    public class MagicDebugHeader
    : StackLayout
    {
        /// <summary>
        /// Starts false to match the buttons' initial opacity of 0, and only ToggleDebugDisplay
        /// flips it.
        /// </summary>
        private bool _displayingDebugButtons;
        private readonly ViewModelBase _viewModel;

        public MagicDebugHeader(ViewModelBase? viewModel = null)
        {
            // Must be assigned before GetChildren runs below, or Pop and Back would get null
            // commands.
            _viewModel = viewModel;

            Spacing = Device.RuntimePlatform == Device.iOS ? 8 : 2;
            Orientation = StackOrientation.Horizontal;

            // The child order from GetChildren is fixed. Index 0 is the logo, which the tap
            // handler and ToggleDebugDisplay's Skip(1) both rely on.
            foreach (View child in GetChildren())
            {
                Children.Add(child);
            }

            // Outside development builds the logo gets no tap handler, so the buttons stay
            // invisible, and InputTransparent also blocks their input.
            if (App.IsDevelopmentBuild)
            {
                Children[0]
                    .TapGesture(gr => gr.Tapped += (
                        sender,
                        args
                    ) => ToggleDebugDisplay());
            }
        }

        public bool IsDisplayingDebugButtons => _displayingDebugButtons;

        public async Task ToggleDebugDisplay()
        {
            _displayingDebugButtons = !_displayingDebugButtons;
            // Every child after the logo, the spacer included, fades at the same time over 100 ms,
            // to opacity 1 when showing or 0 when hiding.
            await Task.WhenAll(Children.Skip(1)
                .Select(c => c.FadeTo(_displayingDebugButtons ? 1 : 0, 100))
            );
        }

        public async Task GoToAny()
        {
            if (App.IsDevelopmentBuild)
            {
                var container = ((App)Application.Current).Container;
                // Keeps ContentPage subclasses that lack HideFromGoto. For a type registered more
                // than once, only the registration with the highest FactoryRegistrationOrder
                // stays: orders 3 and 7 keep 7.
                List<ServiceRegistrationInfo> pageRegistrations = container.GetServiceRegistrations()
                    .Where(x => x.ImplementationType?.IsSubclassOf(typeof(ContentPage)) == true)
                    .Where(x => x.ImplementationType.GetCustomAttribute<HideFromGotoAttribute>() == null)
                    .GroupBy(x => x.ImplementationType.FullName)
                    .Select(x => x.OrderByDescending(y => y.FactoryRegistrationOrder).First())
                    .ToList();
                IPageDialogService service = container.GetService<IPageDialogService>();
                string typeGoTo = "";
                // Shows the list labelled by each page's short class name and waits for the user's
                // pick.
                ServiceRegistrationInfo result = await service.Choose("where to?", pageRegistrations, x => x.ImplementationType.Name);
                // A pick without a ServiceType leaves typeGoTo empty, and the whitespace check
                // below then skips navigation.
                if (result.ServiceType != null)
                {
                    string? typeName = result.ImplementationType?.Name;
                    typeGoTo = typeName;
                }
                if (!string.IsNullOrWhiteSpace(typeGoTo))
                {
                    // NavigateAsync receives the short class name as the target, not the full
                    // name.
                    await container.GetService<INavigationService>().NavigateAsync(typeGoTo);
                }
            }
        }


        /// <summary>
        /// Builds the children in order: logo, 4-wide spacer, Go to, Pop, Back. The buttons start
        /// fully transparent.
        /// </summary>
        private IEnumerable<View> GetChildren()
        {
            return new View[]
            {
                new CachedImage
                {
                    Aspect = Aspect.AspectFit,
                    Source = BraraRen.Mobile.Core.Resources.Images.Images.BraraRenLogo
                }
                .Top(),
                new BoxView()
                .Width(4),
                new Button
                {
                    Opacity = 0,
                    Padding = (Thickness)4,
                    FontSize = 12,
                    BackgroundColor = Color.Transparent,
                    TextColor = Styles.Instance.AppColours.Accent,
                    Text = "Go to",
                    InputTransparent = !App.IsDevelopmentBuild,
                    Command = new AsyncCommand(this.GoToAny)
                }
                .Top(),

                new Button
                {
                    Opacity = 0,
                    Padding = (Thickness)4,
                    FontSize = 12,
                    BackgroundColor = Color.Transparent,
                    TextColor = Styles.Instance.AppColours.Accent,
                    Text = "Pop",
                    InputTransparent = !App.IsDevelopmentBuild,
                    Command = _viewModel?.PopCommand,
                }
                .Top(),
                new Button
                {
                    Opacity = 0,
                    Padding = (Thickness)4,
                    FontSize = 12,
                    BackgroundColor = Color.Transparent,
                    TextColor = Styles.Instance.AppColours.Accent,
                    Text = "Back",
                    InputTransparent = !App.IsDevelopmentBuild,
                    Command = _viewModel?.GoBackCommand,
                }
                .Top()
            };
        }
    }
}
