/*
 * Builds and animates a full-screen rewards offer dialog whose layout is bound to a
 * RewardsOfferViewModel. The constructor sets up the dimmed overlay and an empty padded container.
 * Only when a view model arrives as binding context is the offer card built by GetContent, placed
 * in that container and kept in _dialogContent. The presentation and dismissal animations slide
 * that card up and down, and they do nothing until it exists. Closing flows from the view model's
 * CloseRequested event to DialogNotifier.Complete, and tapping outside the card also cancels the
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AiForms.Dialogs.Abstractions;
using FFImageLoading.Forms;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Rewards
{
    public class RewardsOfferDialogView : DialogView
    {
        /// <summary>
        /// Outer holder created once in the constructor; its Content is replaced by a freshly built
        /// card each time a view model is bound.
        /// </summary>
        private readonly ContentView _dialogContainer;
        /// <summary>
        /// The card built by GetContent. It stays null until a view model is bound, which the
        /// animation methods check before moving it.
        /// </summary>
        private View? _dialogContent;

        /// <summary>
        /// Yields null for any binding context that is not a RewardsOfferViewModel, so a cleared or
        /// different context leaves the current content untouched.
        /// </summary>
        private RewardsOfferViewModel? ViewModel => BindingContext as RewardsOfferViewModel;

        public RewardsOfferDialogView()
        {
            CornerRadius = 10;
            // Black at quarter opacity dims the page behind the card.
            OverlayColor = Color.Black.MultiplyAlpha(0.25);
            // Proportions of 1 make the dialog span the whole screen; the card's visible extent
            // comes from the container padding and its own layout.
            ProportionalHeight = 1;
            ProportionalWidth = 1;

            // Top padding is 20 units on Android and 60 elsewhere, leaving that much of the
            // overlay visible above the card.
            Content = new ContentView()
                .Paddings(0, Device.RuntimePlatform == Device.Android ? 20 : 60, 0, 0)
                .FillExpand()
                .Assign(out _dialogContainer);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // GetContent dereferences ViewModel for the website and close commands, so it may only
            // run inside this check. Building in the constructor would fail because no binding
            // context is set yet.
            if (ViewModel is { })
            {
                // Each pass with a view model subscribes another handler, and any of them
                // completes the dialog when the view model asks to close.
                ViewModel.CloseRequested += (_, _) => { DialogNotifier.Complete(); };
                // Cancelling by an outside touch is switched on only once there is content to
                // show.
                IsCanceledOnTouchOutside = true;
                // GetContent also assigns the same Frame to _dialogContent, so the field always
                // refers to the card now shown.
                _dialogContainer.Content = GetContent().Assign(out _dialogContent);
            }
        }

        public override async void RunPresentationAnimation()
        {
            base.RunPresentationAnimation();

            // With no view model bound, nothing has been built, so only the base animation runs.
            if (_dialogContent is null)
                return;

            // Starts the card two of its heights below its resting place so it begins out of view.
            // For example, a 600-unit card starts 1200 units down.
            _dialogContent.TranslationY = _dialogContent.Height * 2;
            // The card waits offscreen for 100 ms, then slides back to offset 0 over 333 ms with
            // ease-out.
            await Task.Delay(100);
            await _dialogContent.TranslateTo(0, 0, 333, Easing.CubicOut);
        }

        public override async void RunDismissalAnimation()
        {
            base.RunDismissalAnimation();

            if (_dialogContent is null)
                return;

            // Moves the card down by one height over 250 ms. Because the method is async void,
            // callers cannot await the end of the slide.
            await _dialogContent.TranslateTo(0, _dialogContent.Height, 250, Easing.CubicOut);
        }

        /// <summary>
        /// Builds the card as a white, rounded, clipped Frame. Its grid puts the scrolling offer
        /// details in the star row and the action button in the auto row beneath, so the button
        /// stays pinned while the details scroll. The button takes its text from Offer.Action.Label
        /// and runs ActionCommand. The close label sets no row, so it sits in row 0 at the
        /// top-right, over the image, because it is added last. Most bindings track the view model,
        /// but the two touch commands are read from ViewModel once, when the tree is built.
        /// </summary>
        private View GetContent() => new Frame
            {
                CornerRadius = 10,
                HasShadow = false,
                Padding = 0,
                IsClippedToBounds = true,
                BackgroundColor = Color.White,
                Content = new Grid
                {
                    RowDefinitions = Rows.Define(Star, Auto),
                    RowSpacing = 0,
                    Children =
                    {
                        new ScrollView
                        {
                            // The image comes first at 192 units tall, followed by a 16-unit
                            // padded stack with 12 units between entries. The subtitle's -8 top
                            // margin cuts its gap below the headline to 4.
                            Content = new StackLayout
                            {
                                Spacing = 12,
                                Children =
                                {
                                    new CachedImage
                                        { Aspect = Aspect.AspectFill, HeightRequest = 192 }.Bind(
                                        CachedImage.SourceProperty,
                                        "Offer.Image.LandscapeUrl").FillExpandHorizontal(),
                                    new StackLayout
                                    {
                                        Spacing = 12,
                                        Children =
                                        {
                                            new Grid
                                            {
                                                // The star column gives the date labels the
                                                // remaining width. The auto column fits the
                                                // activated badge, which is shown only when
                                                // Offer.State equals "activated".
                                                ColumnDefinitions = Columns.Define(Star, Auto),
                                                Children =
                                                {
                                                    new StackLayout
                                                    {
                                                        // The end date and the "Expires soon" flag sit side
                                                        // by side, 12 units apart.
                                                        Orientation = StackOrientation.Horizontal,
                                                        Spacing = 12,
                                                        Children =
                                                        {
                                                            new Label
                                                            {
                                                                // The converter yields an empty string when there is
                                                                // no expiry, and otherwise "Ends" with the day and
                                                                // short month, trimming a trailing period that some
                                                                // cultures add to month abbreviations. The "Expires
                                                                // soon" flag compares the expiry date with today
                                                                // plus 7 days. A null expiry compares false and
                                                                // stays hidden. An expiry 6 days out, or one already
                                                                // past, shows the flag, while one exactly 7 days out
                                                                // does not.
                                                                TextColor = Styles.Instance.AppColours.GreyBlue,
                                                                FontSize = 14,
                                                                FontFamily = "Regular"
                                                            }.Bind(Label.TextProperty, "Offer.ExpiredOn", convert: (DateTimeOffset? x) => x.HasValue ? $"Ends {x.Value.Date:dd MMM}".Trim('.') : ""),
                                                            new Label
                                                            {
                                                                Text = "Expires soon",
                                                                TextColor = Styles.Instance.AppColours.SELREFENRed,
                                                                FontSize = 14,
                                                                FontFamily = "Semibold"
                                                            }.Bind(IsVisibleProperty, "Offer.ExpiredOn", convert: (DateTimeOffset? x) => (x?.Date ?? null) < DateTimeOffset.Now.Date + TimeSpan.FromDays(7))
                                                        }
                                                    }.CenterVertical(),
                                                    new ActivatedBadge()
                                                        .Bind(IsVisibleProperty, "Offer.State", convert: (string x) => x == "activated")
                                                        .Column(1)
                                                        .End()
                                                        .CenterVertical()
                                                }
                                            }.CenterVertical(),
                                            new Label
                                                {
                                                    TextColor = Styles.Instance.AppColours.TextColour,
                                                    FontSize = 24,
                                                    FontFamily = "Bold",
                                                    LineBreakMode = LineBreakMode.WordWrap
                                                }
                                                .Bind(Label.TextProperty, "Offer.Headline"),
                                            new Label
                                                {
                                                    TextColor = Styles.Instance.AppColours.TextColour,
                                                    FontSize = 20,
                                                    FontFamily = "Regular",
                                                    LineBreakMode = LineBreakMode.WordWrap
                                                }
                                                .Margins(0, -8, 0, 0)
                                                .Bind(Label.TextProperty, "Offer.Subtitle"),
                                            new Label
                                                {
                                                    TextColor = Styles.Instance.AppColours.TextColour,
                                                    FontSize = 16,
                                                    FontFamily = "Regular",
                                                    LineBreakMode = LineBreakMode.WordWrap
                                                }
                                                .Bind(IsVisibleProperty, "Offer.Text", convert: (string x) => !string.IsNullOrEmpty(x))
                                                .Bind(Label.TextProperty, "Offer.Text"),
                                            new Label
                                                {
                                                    Text = "Next steps",
                                                    TextColor = Styles.Instance.AppColours.TextColour,
                                                    FontSize = 18,
                                                    FontFamily = "Semibold"
                                                }
                                                .Bind(IsVisibleProperty, "Offer.Instructions", convert: (List<string> x) => x?.Count > 0),
                                            new BindableStackLayout { Spacing = 8,
                                                    ItemsTemplate = new DataTemplate(() =>
                                                        new Grid
                                                        {
                                                            ColumnDefinitions = Columns.Define(Auto, Star),
                                                            ColumnSpacing = 8,
                                                            Children =
                                                            {
                                                                new Frame
                                                                    {
                                                                        // Each instruction row shows its Index in a 26-unit
                                                                        // frame whose corner radius of 13 makes it a circle,
                                                                        // next to its Instruction text. The rows come from
                                                                        // the view model's Instructions, but the list and
                                                                        // the "Next steps" heading show only when
                                                                        // Offer.Instructions has at least one entry, and a
                                                                        // null list counts as empty. The body text, the
                                                                        // conditions and the "More Information" link
                                                                        // likewise hide when their strings are null or
                                                                        // empty. Tapping the link runs
                                                                        // OpenWebsiteUrlCommand.
                                                                        HasShadow = false,
                                                                        BackgroundColor = Color.FromHex("#153D59"),
                                                                        CornerRadius = 13,
                                                                        Content = new Label
                                                                            {
                                                                                TextColor = Styles.Instance.AppColours.TextOnPrimaryColour,
                                                                                FontSize = 14,
                                                                                FontFamily = "Bold"
                                                                            }
                                                                            .Center()
                                                                            .TextCenter()
                                                                            .Bind(Label.TextProperty, "Index")
                                                                    }
                                                                    .Size(26).Center(),
                                                                new Label
                                                                    {
                                                                        TextColor = Styles.Instance.AppColours.TextColour,
                                                                        FontSize = 16,
                                                                        FontFamily = "Regular",
                                                                        LineBreakMode = LineBreakMode.WordWrap
                                                                    }
                                                                    .Bind(Label.TextProperty, "Instruction")
                                                                    .Column(1)
                                                                    .Start()
                                                                    .CenterVertical()
                                                            }
                                                        }
                                                    )}
                                                .Bind(IsVisibleProperty, "Offer.Instructions", convert: (List<string> x) => x?.Count > 0)
                                                .Bind(BindableLayout.ItemsSourceProperty, "Instructions"),
                                            new Label
                                                {
                                                    TextColor = Styles.Instance.AppColours.TextColour,
                                                    FontSize = 14,
                                                    FontFamily = "Regular",
                                                    LineBreakMode = LineBreakMode.WordWrap
                                                }
                                                .Bind(IsVisibleProperty, "Offer.Conditions", convert: (string x) => !string.IsNullOrEmpty(x))
                                                .Bind(Label.TextProperty, "Offer.Conditions"),
                                            new Label
                                                {
                                                    Text = "More Information",
                                                    FontSize = 14,
                                                    TextColor = Styles.Instance.AppColours.TextColour,
                                                    TextDecorations = TextDecorations.Underline
                                                }
                                                .Bind(IsVisibleProperty, "Offer.WebsiteUrl", convert: (string x) => !string.IsNullOrEmpty(x))
                                                .WithNativeTouchEffect(ViewModel.OpenWebsiteUrlCommand)
                                        }
                                    }.FillExpand().Padding(16)
                                }
                            }
                        }.FillExpand().Row(0),
                        new Button()
                            .Bind(Button.TextProperty, "Offer.Action.Label")
                            .Bind(Button.CommandProperty, "ActionCommand")
                            .SetStyle(SelrefenButtonStyle.Primary)
                            .Bottom()
                            .Margins(16, 0, 16, 0)
                            .Row(1),
                        new Label
                        {
                            Text = "\uF00D",
                            FontFamily = "fa6-regular",
                            FontSize = 18,
                            TextColor = Styles.Instance.AppColours.GreyWeb,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            BackgroundColor = Color.Transparent
                        }
                        .Size(40)
                        .Top()
                        .End()
                        .WithNativeTouchEffect(ViewModel.CloseCommand)
                    }
                }.FillExpand()
            }.FillExpand().Paddings(0, 0, 0, 20).Assign(out _dialogContent);
    }
}
