/*
 * Shows an expandable banner for an optional app update alert. SetAppUpdate binds the view to the
 * status's alert, expands it only when an optional update is available, and rebuilds one button
 * per alert option. Each button opens its option's URL in the embedded browser, and a tap
 * elsewhere on the banner opens the first option's URL. The message text and the text and
 * background colours come from bindings to the alert and its Theme.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.UI.Views;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Converters;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using Xamarin.Essentials.Interfaces;
using Xamarin.CommunityToolkit.Markup;
using BraraRen.DTO.AppVersion;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Dashboard
{
    public class DashboardAppUpdateHeaderView : Expander, IRegisterAsSelf
    {
        /// <summary>
        /// Resolved only on first use, when a button or the banner is tapped.
        /// </summary>
        private readonly Lazy<IBrowser> _browser;
        private StackLayout AppUpdateOptionsStack;
        /// <summary>
        /// First alert option, set by SetAppUpdate; it is null when there is no alert or no
        /// options, and then a banner tap does nothing.
        /// </summary>
        private AlertOptionDTO _primaryOption;

        public IBrowser Browser => _browser.Value;

        private readonly System.Windows.Input.ICommand _launchBrowserCommand;

        public DashboardAppUpdateHeaderView(Lazy<IBrowser> browser)
        {
            _browser = browser;
            // Every option button shares this command; its CommandParameter is the option's Url,
            // cast back to string. The open call is not awaited, so the command returns at once.
            _launchBrowserCommand = new Command(url =>
                {
                    Browser.OpenInEmbeddedBrowserAsync((string)url).FireAndForgetSafeAsync();
                });

            // Expanding and collapsing animate over 500 ms with a sine ease-out.
            AnimationLength = 500;
            AnimationEasing = Easing.SinOut;

            var content = new Grid
                          {
                              Padding = 15,
                              ColumnSpacing = 10,
                              BackgroundColor = BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.Primary,
                              ColumnDefinitions = Xamarin.CommunityToolkit.Markup.GridRowsColumns.Columns.Define(Star, Auto),
                              Children =
                              {
                                  new Label { FontSize = 14 }
                                      .CenterVertical()
                                      .TextCenterVertical()
                                      .Bind(nameof(AlertDTO.Message))
                                      .Bind(Label.TextColorProperty, "Theme.TextColour", converter: StyleColourResolver.Instance)
                                      .Margins(0, 0, 15, 0),
                                  new StackLayout()
                                      .CenterVertical()
                                      .Column(1)
                                      .Assign(out AppUpdateOptionsStack)
                              }
                          };
                    
            // Both colour bindings pass the alert's Theme values through StyleColourResolver.
            Content = content.Bind(VisualElement.BackgroundColorProperty, "Theme.BackgroundColour", converter: StyleColourResolver.Instance);

            Content.GestureRecognizers.Add(new TapGestureRecognizer(x =>
            {
                if (_primaryOption != null)
                {
                    Browser.OpenInEmbeddedBrowserAsync(_primaryOption.Url).FireAndForgetSafeAsync();
                }
            }));
        }

        public void SetAppUpdate(AppVersionStatusSummaryDTO status)
        {
            // A null status, or one without an alert, leaves the view with a null BindingContext,
            // collapsed and with no buttons.
            BindingContext = status?.OptionalAlert;

            IsExpanded = status?.OptionalUpdateAvailable ?? false;
            // Clearing first stops repeated calls from piling up buttons from earlier alerts.
            AppUpdateOptionsStack.Children.Clear();
            foreach (var option in status?.OptionalAlert?.Options ?? new System.Collections.Generic.List<AlertOptionDTO>())
            {
                AppUpdateOptionsStack.Children.Add(new Button
                                                   {
                                                       Text = option.Text,
                                                       FontSize = 12,
                                                       Padding = new Thickness(20, 0),
                                                       Command = _launchBrowserCommand,
                                                       CommandParameter = option.Url
                                                   }
                                                       .Height(30)
                                                       .SetStyle(SelrefenButtonStyle.Secondary)
                                                       .CenterVertical()
                                                      );
            }

            // Set after the buttons are built; with options A and B, the buttons open A and B, and
            // a banner tap opens A.
            _primaryOption = status?.OptionalAlert?.Options?.FirstOrDefault();
        }
    }
}
