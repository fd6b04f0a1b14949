/*
 * Builds the card for one prescription group: a framed grid holding a repeats indicator, an
 * expiring-soon warning, the name, indicator icons, a tappable badge, a small label and an order
 * button that share the bottom row. The constructor builds the layout first and then adds three
 * ReactiveUI subscriptions on the view model. One restyles and fades the badge, one shows or hides
 * the order button from availability, and one passes the order state to the button. All
 * subscriptions are collected in the cell's single CompositeDisposable.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using CustomerApi.Shared.DTO.Prescriptions;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;

using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using static Xamarin.Forms.Device;

namespace BraraRen.Mobile.Core.Screens.Scripts.Views
{
    public class ScriptGroupCell : ReactiveContentView<ScriptGroupViewModel>
    {
        /// <summary>
        /// When false, the order button stays hidden and ignores taps whatever the group's
        /// availability, because it is ANDed into the visibility result.
        /// </summary>
        private bool _showOrderButton;
        private HighlightView Badge;
        public ScriptCellAddButton OrderButton;
        private View TapArea;
        private CompositeDisposable _disposables = new CompositeDisposable();

        protected IAppColourSet AppColours => global::BraraRen.Mobile.Core.Style.Styles.Instance.AppColours;

        /// <summary>
        /// Fluent hook that lets callers configure the order button after construction. OrderButton
        /// is already assigned by GetContent, so the action receives a live instance.
        /// </summary>
        public ScriptGroupCell WithButton(Action<ScriptCellAddButton> buttonAction)
        {
            buttonAction(OrderButton);
            return this;
        }

        /// <summary>
        /// TapArea is a BoxView that is visible only on Android, so the native touch effect
        /// attached here only has a visible surface to act on there.
        /// </summary>
        public ScriptGroupCell WithTouchEffectOnAndroid(ReactiveCommand<ScriptGroupViewModel, System.Reactive.Unit>? command)
        {
            TapArea.WithNativeTouchEffect(command);
            return this;
        }

        public ScriptGroupCell(bool showOrderButton = true)
        {
            _showOrderButton = showOrderButton;

            // Must run before the subscriptions below, since they dereference Badge and
            // OrderButton, which only the Assign calls inside GetContent set.
            Content = GetContent();

            this.Padding(new Thickness(16, 0, 16, 16));

            // WhenAnyValue emits the current value and then emits again whenever ViewModel or its
            // Badge changes. SynchronizationContext.Current is read once, here in the constructor,
            // so updates are marshalled to the context that built the cell.
            this.WhenAnyValue(x => x.ViewModel.Badge)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(badge =>
                {
                    // A null badge fades to transparent and returns early, so the text and colours
                    // of the previous badge stay in place underneath.
                    Badge.FadeTo(badge == null ? 0 : 1);
                    if (badge == null)
                    {
                        return;
                    }

                    // For example, Warning yields WarningText on WarningTextBackground.
                    // Information and Disabled return no background, so the background set by an
                    // earlier badge is kept.
                    var (textColour, background) = ColourForStyle(badge.Style);
                    Badge.Text = badge.Text ?? "";
                    Badge.Colour = textColour;

                    // The empty property pattern matches only a non-null Color? and unwraps it.
                    if (background is { } backgroundColour)
                    {
                        Badge.BackgroundColor = backgroundColour;
                    }

                    Badge.Padding = new Thickness(12, 4);
                    // Visibility is read from IsTrackingSupply only when the badge changes; a
                    // later change to IsTrackingSupply alone does not pass through this
                    // subscription.
                    Badge.IsVisible = ViewModel.IsTrackingSupply;
                })
                .DisposeWith(_disposables);
            // DistinctUntilChanged drops repeated order states. The button shows only for a group
            // that is neither archived nor chart-based and whose current entry's Availability is
            // exactly "available". ScriptGroup is cast to PrescriptionGroup, so any other type
            // would throw here.
            this.WhenAnyValue(x => x.ViewModel.OrderState)
                   .WhereNotNull()
                   .DistinctUntilChanged()
                   .ObserveOn(SynchronizationContext.Current)
                   .Where(_ => ViewModel is not null)
                   .Select(x => !(ViewModel.IsArchiveGroup || ViewModel.IsChartBased) &&
                                ((PrescriptionGroup)ViewModel.ScriptGroup).Current.Availability == "available")
                   .Subscribe(canShowOrderButton =>
                   {
                       // The constructor flag has the final say. With showOrderButton false, an
                       // available group still yields false.
                       canShowOrderButton = _showOrderButton && canShowOrderButton;
                       // Opacity and InputTransparent hide the button without removing its layout
                       // space. Its IsVisible property is controlled separately by the IsPacked
                       // binding.
                       OrderButton.Opacity = canShowOrderButton ? 1 : 0;
                       OrderButton.InputTransparent = !canShowOrderButton;
                   })
                   .DisposeWith(_disposables);

            // Unlike the visibility stream, this one has no DistinctUntilChanged, so every
            // non-null OrderState notification reaches SetState.
            this.WhenAnyValue(x => x.ViewModel.OrderState)
                   .WhereNotNull()
                   .ObserveOn(SynchronizationContext.Current)
                   .Subscribe(x => OrderButton.SetState(x))
                   .DisposeWith(_disposables);
        }

        /// <summary>
        /// The grid has 4 rows and 3 columns. TapArea spans all of them, and its margin of -15,-10
        /// cancels the frame padding of 15,10 so it covers the whole card. Row 3 stacks the badge,
        /// the label and the button in the same cells and separates them by alignment: left-bottom,
        /// top-left and right-centre.
        /// </summary>
        private View GetContent() =>
            new Frame
            {
                HasShadow = false, Padding = new(15, 10), CornerRadius = 6,
                Content = new Grid
                {
                    RowSpacing = 2,
                    ColumnSpacing = 16,
                    RowDefinitions = Rows.Define(Auto, Auto, Auto, Auto),
                    ColumnDefinitions = Columns.Define(Auto, Star, Star),
                    Children =
                    {
                        new BoxView {IsVisible = RuntimePlatform == Android}
                            .Fill()
                            .Assign(out TapArea)
                            .Margin(-15, -10)
                            .Row(0, 4).Column(0, 3),

                        new ScriptGroupRepeatsIndicatorView()
                            .Row(0, 3).Column(0),

                        ExpiringSoonLabel()
                            .Margins(0, 0, 0, 2)
                            .Row(0).Column(1, 2)
                            .Bind(
                                IsVisibleProperty,
                                nameof(ScriptGroupViewModel.ExpiringSoonDisplay),
                                convert: (string s) => s != null),

                        ScriptNameLabel()
                            .Margins(0, 0, -8, 4)
                            .Row(1).Column(1, 2)
                            .Bind(Label.TextProperty, nameof(ScriptGroupViewModel.DisplayName)),

                        ScriptGroupUiHelpers.ScriptIndicatorsView()
                            .Margins(0, 0, 0, 4)
                            .Row(2).Column(1, 2),

                        new HighlightView
                        {
                            Text = "",
                            FontFamily = "Semibold",
                            Colour = global::BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.SELREFENRed,
                            CornerRadius = 15,
                            FontSize = 13
                        }
                            .Left()
                            .Bottom()
                            .Padding(10, 2)
                            .Margins(0, 6, 0, 6)
                            .Row(3).Column(1, 2)
                            .CenterVertical()
                            .Bind(
                                IsVisibleProperty,
                                ".",
                                convert: (ScriptGroupViewModel mvm) =>
                                    mvm is not null && (mvm.IsAsl && mvm.Badge is not null || !mvm.IsArchiveGroup)
                            )
                            .BindTapGesture("UpdateSupplyTrackingCommand")
                            .Assign(out Badge),

                        new Label
                            {
                                Text = "",
                                TextColor = NewColours.AnotherSlate
                            }.Font("Regular", 12)
                            .Top()
                            .Left()
                            .Row(3).Column(1, 2)
                            .Bind(
                                IsVisibleProperty,
                                nameof(ScriptGroupViewModel.IsTrackingSupply),
                                convert: (bool? b) => b.HasValue && !b.Value)
                            .Margins(0, 6, 0, 0),

                        new ScriptCellAddButton()
                            .Right()
                            .CenterVertical().Height(35).Width(100)
                            .Row(3).Column(1, 2)
                            .Bind(
                                IsVisibleProperty, nameof(ScriptGroupViewModel.IsPacked),
                                convert: (bool? b) => b.HasValue && !b.Value
                            )
                            .Assign(out OrderButton)
                    }
                }
            };

        /// <summary>
        /// Shows an icon-font glyph next to ExpiringSoonDisplay. The caller binds the whole row's
        /// visibility to that text being non-null.
        /// </summary>
        private StackLayout ExpiringSoonLabel()
        {
            return new StackLayout
                   {
                       Orientation = StackOrientation.Horizontal,
                       Spacing = 5,
                       Children =
                       {
                           new Label
                           {
                               FontSize = 14,
                               FontFamily = "fa6-solid",
                               Text = "exclamation-circle",
                               TextColor = Color.FromHex("#F73F3F")
                           }.CenterVertical(),
                           new Label
                           {
                               FontSize = 14,
                               FontFamily = "Semibold",
                               TextColor = NewColours.NegativeText
                           }.CenterVertical().Bind(nameof(ScriptGroupViewModel.ExpiringSoonDisplay))
                       }
                   };
        }

        /// <summary>
        /// Top alignment keeps a long, wrapping name anchored to its row.
        /// </summary>
        private static Label ScriptNameLabel() => new Label().Font("Semibold", 16).Top();

        /// <summary>
        /// Maps a badge style to its text colour and an optional background. Any value outside the
        /// five cases throws ArgumentOutOfRangeException inside the badge subscription.
        /// </summary>
        private (Color primary, Color? background) ColourForStyle(ScriptBadgeStyle style) =>
            style switch
            {
                ScriptBadgeStyle.Positive =>
                    (NewColours.PositiveText, NewColours.PositiveTextBackground),
                ScriptBadgeStyle.Warning =>
                    (NewColours.WarningText, NewColours.WarningTextBackground),
                ScriptBadgeStyle.Negative =>
                    (NewColours.NegativeText, NewColours.NegativeTextBackground),
                ScriptBadgeStyle.Information =>
                    (AppColours.Primary, null),
                ScriptBadgeStyle.Disabled =>
                    (AppColours.GreyWeb, null),
                _ => throw new ArgumentOutOfRangeException()
            };
    }
}
