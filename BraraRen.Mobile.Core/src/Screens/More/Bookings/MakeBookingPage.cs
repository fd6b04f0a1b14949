/*
 * Builds a modal booking screen as one grid: a title bar, a web view showing the view model's
 * WebViewUrl, a progress bar, and a back/forward toolbar. The constructor must call SetContent
 * before SetBindings. The WebView and ProgressBar fields are only filled by Assign calls inside
 * SetContent, and SetBindings subscribes to WebView events. Load progress from the web view drives
 * the progress bar's fill and visibility, while navigation events go straight to the view model's
 * Navigating handler.
 */
using System;
using Axemasta.SuperWebView;
using BraraRen.Mobile.Core.Controls.WebView;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace BraraRen.Mobile.Core.Screens.More.Bookings
{
    public class MakeBookingPage : Abstractions.Page.BasePage<MakeBookingViewModel>
    {
        public SuperWebView WebView;
        public ProgressBar ProgressBar;

        public MakeBookingPage(MakeBookingViewModel viewModel, IStyles styles)
            : base(viewModel, styles)
        {
            On<iOS>().SetUseSafeArea(true);
            SetiOSModalPresentationStyle(UIModalPresentationStyle.PageSheet);
            BackgroundColor = Styles.AppColours.Accent;
            SetContent();
            SetBindings();
        }

        private void SetBindings()
        {
            WebView.ProgressChanged += WebViewProgressChanged;

            // The view model decides what a navigation means, such as a completed booking; the
            // page only forwards the event.
            WebView.Navigating += ViewModel.Navigating;
        }

        private void WebViewProgressChanged(object sender, ProgressEventArgs e)
        {
            // ProgressTo expects a 0–1 fraction, so the percentage is divided by 100; the 250 ms
            // eased animation smooths the fill between reports.
            ProgressBar.ProgressTo(e.PercentageComplete / 100, 250, Easing.CubicOut);

            // The load counts as finished when within 0.1 of 100. For example, 100 fades the bar
            // out and 90 keeps it visible; any later report below 100 fades it back in.
            var hide = Math.Abs(e.PercentageComplete - 100) < 0.1;
            ProgressBar.FadeTo(hide ? 0 : 1, 250);
        }

        private void SetContent()
        {
            // The title bar and the two bottom rows size to their content, and the web view takes
            // all remaining height. Children are created in order, so WebView is already assigned
            // when Toolbar() binds to it.
            Content = new Grid
            {
                RowDefinitions = GridRowsColumns.Rows.Define(GridLength.Auto, GridLength.Star, GridLength.Auto, GridLength.Auto),
                Children =
                {
                    NavigationBar().Row(0),

                    new SingleWindowSuperWebView()
                    {
                        BackgroundColor = Color.White,
                    }
                        .Bind(
                            SuperWebView.SourceProperty,
                            nameof(ViewModel.WebViewUrl)
                        )
                        .Assign(out WebView)
                        .Row(1),

                    new ProgressBar()
                    {
                        BackgroundColor = Styles.AppColours.Accent,
                        ProgressColor = Color.White,
                    }
                        .Assign(out ProgressBar)
                        .Row(2),

                    Toolbar().Row(3),
                },
            };
        }

        private Grid NavigationBar()
        {
            return new Grid
                {
                    TranslationY = 4,
                    Padding = new Thickness(10, 0),
                    Children =
                    {
                        new Label
                            {
                                // The padding enlarges the tap target of the close label, whose
                                // tap runs the binding context's PopCommand; the label and
                                // centered title share one grid cell.
                                Padding = new Thickness(20, 10),
                                FontFamily = "fa6-solid",
                                Text = "close",
                                TextColor = Color.White,
                            }
                            .Left()
                            .CenterVertical()
                            .BindTapGesture("PopCommand"),

                        new Label
                        {
                            Text = "Make a booking",
                            TextColor = Color.White,
                            FontFamily = "Semibold",
                            FontSize = 18,
                        }
                        .Center()
                        .TextCenter(),
                    },
                };
        }

        private StackLayout Toolbar()
        {
            // Back and forward labels sit at the two edges, pushed apart by the expanding BoxView,
            // and on Android the row is lifted 8 units. Each label's opacity follows WebView's
            // CanGoBack or CanGoForward one-way, 1.0 when possible and 0.5 otherwise.
            return new StackLayout()
            {
                Padding = new Thickness(10, 0),
                TranslationY = IsAndroid ? -8 : 0,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    ToolbarItem("chevron-left")
                        .TapGesture(
                            gr => gr.Tapped += (_, _) => WebView.GoBack())
                        .Bind(
                            OpacityProperty,
                            nameof(SuperWebView.CanGoBack),
                            BindingMode.OneWay,
                            (bool can) => can ? 1.0 : 0.5,
                            source: WebView),

                    new BoxView().FillExpandHorizontal(),

                    ToolbarItem("chevron-right")
                        .TapGesture(gr => gr.Tapped += (_, _) => WebView.GoForward())
                        .Bind(
                            OpacityProperty,
                            nameof(SuperWebView.CanGoForward),
                            BindingMode.OneWay,
                            (bool can) => can ? 1.0 : 0.5,
                            source: WebView)
                },
            }.FillExpandHorizontal();
        }

        /// <summary>
        /// Creates an unbound label showing the given text in the thin font, left-aligned and
        /// vertically centered; callers add the tap and opacity behaviour.
        /// </summary>
        private static Label ToolbarItem(string icon)
        {
            return new Label
                {
                    Padding = new Thickness(20, 5),
                    FontFamily = "fa6-thin",
                    Text = icon,
                    TextColor = Color.White
                }
                .Left()
                .CenterVertical();
        }
    }
}
