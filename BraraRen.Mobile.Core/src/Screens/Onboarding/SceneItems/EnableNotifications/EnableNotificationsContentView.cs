/*
 * Builds the notifications onboarding screen: four sample notification cards in a vertical stack,
 * wrapped in a scroll view. NotificationTypeCardView makes each card and creates it invisible. A
 * quarter second after construction, the constructor starts a staggered fade that reveals the
 * cards. The inner stack is kept in the Stack field so that fade can still reach the cards after
 * Content has been replaced by the ScrollView wrapper.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.EnableNotifications
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class EnableNotificationsContentView : BaseContentView<EnableNotificationsViewModel>
    {
        /// <summary>
        /// Inner stack holding the cards. It is set through Assign during construction and read by
        /// the delayed fade, which needs the cards themselves rather than the outer ScrollView.
        /// </summary>
        protected StackLayout Stack;

        public EnableNotificationsContentView(EnableNotificationsViewModel viewModel, IStyles styles) : base(viewModel,
            styles)
        {
            var stack = new StackLayout {Spacing = 0};
            stack.Children.Add(NotificationTypeCardView("Medication Reminder", "Your medication is due", "\uF0F3"));
            stack.Children.Add(NotificationTypeCardView("Order Status", "Your order is ready", "\uF543"));
            stack.Children.Add(NotificationTypeCardView("Health Message", "Book your vaccination", "\uF21E"));
            stack.Children.Add(NotificationTypeCardView("Rewards", "Redeem your points", "\uF005"));

            // The top margin scales with the font size multiplier, so 20 becomes 24 at a
            // multiplier of 1.2.
            Content = stack
                .Margins(0, 20 * Styles.FontSizeMultiplier, 0, 0)
                .Assign(out Stack);

            // Wrapping replaces Content, which is why the stack had to be captured in Stack first.
            Content = new ScrollView {Content = Content};

            // The cards were created with opacity 0, so without this step they would stay
            // invisible. Stagger gets a step of .033, a 250 ms fade to full opacity for each
            // child, and a second callback that sets the child's opacity to 0.
            Task.Delay(TimeSpan.FromSeconds(.25)).ContinueWith(_ =>
                Stack.Children.Stagger(.033, async (v, i) => v.FadeTo(1, 250), (v, i) => v.Opacity = 0));
        }

        /// <summary>
        /// Builds one card as a two-column grid: the icon sits in the auto-sized left column, and
        /// the title and description are stacked in the star-sized right column.
        /// </summary>
        public GridCardView NotificationTypeCardView(string title, string desc, string icon)
        {
            var card = new GridCardView(20);
            // Starts hidden so the constructor's staggered fade can reveal it.
            card.Opacity = 0;
            card.Content.ColumnSpacing = 20 * Styles.SpacingMultiplier;
            card.Content.RowSpacing = 0;
            card.Content.ColumnDefinitions = Columns.Define(GridLength.Auto, GridLength.Star);
            card.Content.RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Auto);
            // The title is bottom-aligned in row 0 and the description top-aligned in row 1, so
            // the two lines meet at the grid's vertical middle, level with the centred icon.
            card.Content.Children.Add(new Label
                {
                    Text = title,
                    FontSize = 16 * Styles.FontSizeMultiplier,
                    FontFamily = "Semibold"
                }
                .Row(0)
                .Column(1)
                .Bottom());

            card.Content.Children.Add(new Label
                {
                    Text = desc,
                    FontSize = 16 * Styles.FontSizeMultiplier
                }
                .Row(1)
                .Column(1)
                .Top());

            // The icon badge spans both rows. Its corner radius is half its size (30 against 60,
            // both times the multiplier), which rounds the frame into a circle; at a multiplier of
            // 1.5 it is 90 wide with radius 45.
            card.Content.Children.Add(new Frame
                {
                    BackgroundColor = Styles.AppColours.SELREFENGrassLight,
                    CornerRadius = (int) (30 * Styles.FontSizeMultiplier),
                    Content = new Label
                        {
                            Text = icon,
                            TextColor = Styles.AppColours.Accent,
                            FontFamily = "fa6-regular"
                        }
                        .Invoke(x => x.FontSize *= Styles.FontSizeMultiplier)
                        .Center()
                        .TextCenter()
                }
                .Column(0)
                .RowSpan(2)
                .Size(60 * Styles.FontSizeMultiplier)
                .Center());

            // The margin is 20 horizontal and 5 vertical before scaling, and the stack has zero
            // spacing, so adjacent cards sit 10 apart at a multiplier of 1.
            return card.Margin(new Thickness(20, 5).Multiply(Styles.FontSizeMultiplier));
        }
    }
}
