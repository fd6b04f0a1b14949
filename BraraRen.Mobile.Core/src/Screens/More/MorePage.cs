/*
 * Builds the More tab. The header shows the page name, a reordered logo and a SELREFEN label. The
 * body is a grouped menu list bound to the view model's MenuItems, with a Log out footer wired to
 * LogoutCommand. The constructor sets up the header, then the content, then the LoggingOut
 * subscription. The messages item and the feature-flagged items are reloaded whenever the page
 * appears, and also on navigation outside Android.
 */
using Xamarin.Forms;
using ReactiveUI;
using ReactiveUI.XamForms;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.More.MenuSupport;
using Prism.Navigation;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Essentials;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using static Xamarin.CommunityToolkit.Markup.Markup;
using BraraRen.Mobile.Core.Screens.Dashboard;

namespace BraraRen.Mobile.Core.Screens.More
{
    public class MorePage : SelrefenPrimaryPage<MoreViewModel>
    {
        protected override bool PreventStatusBarColourOnFirstOnAppearing => true;

        protected override bool ExpectedPresentationIsTabbedHint => true;
        
        /// <summary>
        /// SetContent must run before SetBindings. WhenAnyValue emits the current LoggingOut value
        /// on subscribe, and a true value fades Content straight away.
        /// </summary>
        public MorePage(MoreViewModel viewModel, IStyles styles) : base(viewModel, styles, true)
        {
            ConfigureHeader();
            
            SetContent();
            SetBindings();
        }

        private void SetBindings()
        {
            // Once LoggingOut turns true, the whole list fades to transparent over 250 ms; false
            // values are dropped. ObserveOn uses the context captured while the constructor runs,
            // so the fade runs on that thread.
            this.WhenAnyValue(x => x.ViewModel.LoggingOut)
                .Where(x => x)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(_ =>
                {
                    Content.FadeTo(0, 250);
                });
        }

        private void SetContent() => Content = new CollectionView
            {
                IsGrouped = true,
                Header = new BoxView {BackgroundColor = Color.White}.Height(10),
                ItemTemplate = new DataTemplate(() => new MenuItemCell()),
                GroupHeaderTemplate = new DataTemplate(() => new Label
                {
                    TextColor = Styles.AppColours.GreyWeb,
                    FontSize = 16,
                    FontFamily = Fonts.Semibold
                }.Padding(20, 10).Bind(Label.TextProperty, nameof(MenuSectionModel.Title))),
                Footer = new StackLayout
                {
                    Children = {FooterLabel("Log out").BindTapGesture(nameof(ViewModel.LogoutCommand))}
                }
            }.Bind(CollectionView.ItemsSourceProperty, nameof(ViewModel.MenuItems));
        
        private void ConfigureHeader()
        {
            Title = "More";
            IconImageSource = TabIcon.Create("bars");
            
            PageNameLabel.Text = "More";
            
            // Needs at least two header children, or indexing [1] throws. The first two swap
            // places, the former second gains a 10-unit right margin, and any further children are
            // dropped: [A, B, C] becomes [B, A, SELREFEN label].
            var originalLogo = HeaderStackLayout.Children.ToList();
            HeaderStackLayout.Children.Clear();
            HeaderStackLayout.Children.Add(originalLogo[1].Margins(0, 0, 10, 0));
            HeaderStackLayout.Children.Add(originalLogo[0]);
            
            HeaderStackLayout.Children.Add(new Label {Text = "SELREFEN", FontSize = 22, FontFamily = Fonts.Semibold, TextColor = Styles.AppColours.Accent }
                .Margins(0, 0, 0, 0)
                .CenterVertical());
            
        }

        /// <summary>
        /// A -10 horizontal margin with 30 padding sets the text 20 units in, while the tappable
        /// area reaches 10 past the edge. InputTransparent false lets the bound tap gesture get
        /// taps.
        /// </summary>
        private static Label FooterLabel(string text) => new Label
            {
                InputTransparent = false,
                BackgroundColor = Color.Transparent,
                Text = text,
                FontSize = 14,
                TextDecorations = TextDecorations.Underline
            }
            .Margin(-10, 0)
            .Padding(30, 10)
            .Top()
            .Left();

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // On Android the reload relies on OnAppearing alone; elsewhere both calls start here
            // and again in OnAppearing, none of them awaited.
            if (!IsAndroid)
            {
                ViewModel.RefreshMyMessagesMenuItem().FireAndForgetSafeAsync();
                ViewModel.GetFeatureFlaggedMenuItems().FireAndForgetSafeAsync();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            ViewModel.RefreshMyMessagesMenuItem().FireAndForgetSafeAsync();
            ViewModel.GetFeatureFlaggedMenuItems().FireAndForgetSafeAsync();
        }
    }
}
