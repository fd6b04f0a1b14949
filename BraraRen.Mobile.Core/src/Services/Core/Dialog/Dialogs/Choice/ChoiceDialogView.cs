/*
 * Shows a choice prompt anchored to the bottom over a dimmed backdrop, and wires it to a
 * ChoiceDialogViewModel taken from the binding context. When a view model with at least one option
 * arrives, the prompt is built once from its configuration. The view model's Dismiss is pointed at
 * the dialog notifier, and the continue button's style follows CanContinue. Options come from a
 * bound list; touching a row runs SelectOptionCommand, and each row redraws its selection marker
 * when SelectedOption changes. The slide-in and slide-out animations move the prompt by its own
 * height, and the subscriptions made here belong to the view model's Disposables.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using AiForms.Dialogs.Abstractions;
using FFImageLoading.Forms;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Services.Core.Dialog.Dialogs.Choice
{
    public class ChoiceDialogView<TOption> : DialogView
    {
        /// <summary>
        /// Null until the binding context is a ChoiceDialogViewModel with the same TOption; a view
        /// model with another option type also gives null.
        /// </summary>
        private ChoiceDialogViewModel<TOption>? ViewModel => BindingContext as ChoiceDialogViewModel<TOption>;

        private readonly ContentView _dialogContainer;
        private View? _promptView;
        /// <summary>
        /// Assigned inside GetPromptView, so it is only set once the prompt has been built.
        /// </summary>
        private Button ContinueButton;

        public ChoiceDialogView()
        {
            HorizontalLayoutAlignment = LayoutAlignment.Center;
            VerticalLayoutAlignment = LayoutAlignment.Center;

            // The backdrop is black at quarter alpha and fills the dialog, and the top padding of
            // 100 keeps the prompt clear of the screen top. The prompt itself goes into this
            // container later, in OnBindingContextChanged.
            Content = new ContentView { BackgroundColor = Color.Black.MultiplyAlpha(0.25) }
                .FillExpand()
                .Paddings(top: 100)
                .Assign(out _dialogContainer);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Nothing is built for a missing view model or an empty option list. The container
            // then stays empty, Dismiss is left as it was and _promptView stays null, so both
            // animations only run the base behaviour.
            if (ViewModel != null && ViewModel!.Configuration.Options.Count > 0)
            {
                // Must run before the CanContinue subscription below, because building the prompt
                // is what assigns ContinueButton.
                _dialogContainer.Content = GetPromptView();
                IsCanceledOnTouchOutside = ViewModel.Configuration.AllowCancel;

                // Lets the view model close the dialog after it has set its result.
                ViewModel.Dismiss = async () => { DialogNotifier.Complete(); };

                // WhenAnyValue emits the current value at once, so the button starts in the
                // secondary style while CanContinue is false and turns primary when a selection
                // enables it. Updates are marshalled to the synchronization context that is
                // current at binding time.
                ViewModel
                .WhenAnyValue(x => x.CanContinue)
                .ObserveOn(SynchronizationContext.Current!)
                .Subscribe(x => ContinueButton.SetStyle(x ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Secondary))
                .DisposeWith(ViewModel.Disposables);
            }
        }

        public override async void RunPresentationAnimation()
        {
            base.RunPresentationAnimation();

            if (_promptView == null)
            {
                return;
            }

            // Starts the prompt shifted down by its own height, for example 300 units for a prompt
            // 300 tall. After a 100 ms pause it slides up to its laid-out position over 250 ms.
            _promptView.TranslationY = _promptView.Height;
            await Task.Delay(100);
            await _promptView.TranslateTo(0.0d, 0.0d, 250U, Easing.CubicOut);
        }

        public override async void RunDismissalAnimation()
        {
            base.RunDismissalAnimation();

            if (_promptView == null)
            {
                return;
            }

            // Mirrors the presentation by sliding the prompt down by its own height over 250 ms.
            await _promptView.TranslateTo(0.0d, _promptView.Height, 250U, Easing.CubicOut);
        }

        /// <summary>
        /// Configuration values such as title, icon, visibility flags and button text are read once
        /// here and are not bound, so later changes to them do not show. Only the option list and
        /// each row's labels are bound.
        /// </summary>
        public View GetPromptView()
        {
            var prompt = new Frame { HasShadow = false, Padding = 0, CornerRadius = 5, IsClippedToBounds = false, BackgroundColor = Color.White };

            // Row 0 is fixed at 40 and holds both the icon badge and the close glyph. Rows 1 to 4
            // size to their content and hold the title, subtitle, option list and continue button.
            prompt.Content = new Grid
                {
                    RowDefinitions = Rows.Define(40, Auto, Auto, Auto, Auto),
                    RowSpacing = 12,
                    Children =
                    {
                        new Frame
                        {
                            // The badge shows when either form of icon is set, and an image source
                            // wins over the glyph text. Its top margin of -24, half of its size of
                            // 48, makes it straddle the prompt's top edge.
                            IsVisible = ViewModel?.Configuration?.Icon != null || ViewModel?.Configuration?.IconImageSource != null,
                            HasShadow = false,
                            BackgroundColor = Color.FromHex("#F2F6E6"),
                            CornerRadius = 24,
                            Content = ViewModel?.Configuration?.IconImageSource == null ?
                                new Label { Text = ViewModel?.Configuration?.Icon, TextColor = Styles.Instance.AppColours.Accent, FontFamily = "fa6-regular", FontSize = 24 }.Center() :
                                new CachedImage { Source = ViewModel?.Configuration?.IconImageSource, Aspect = Aspect.AspectFill }.Fill()

                        }.CenterHorizontal().Top().Margins(28, -24, 28, 0).Size(48),

                        new Label{IsVisible = ViewModel?.Configuration?.Title != null, FontFamily = "Semibold", TextColor = Styles.Instance.AppColours.TextColour, FontSize = 18, Text = ViewModel?.Configuration?.Title }.Row(1).Margin(16, 0),
                        new Label
                        {
                            IsVisible = ViewModel?.Configuration?.Subtitle != null,
                            FontFamily = "Regular",
                            TextColor = Styles.Instance.AppColours.TextColour,
                            FormattedText = ViewModel?.Configuration?.Subtitle?.ToFormattedStringFromMarkdownString(16)
                        }.Row(2).Margin(16, 0),
                        new ScrollView
                        {
                            Orientation = ScrollOrientation.Vertical,
                            Content = new BindableStackLayout
                            {
                                ItemsTemplate = new DataTemplate(() =>
                                {
                                    // Each row binds to one option: column 0 holds the selection
                                    // marker, and column 1 holds the option title with an optional
                                    // subtitle beneath it.
                                    var content = new Grid
                                        {
                                            Padding = new Thickness(0, 8),
                                            ColumnDefinitions = Columns.Define(Auto, Star),
                                            RowDefinitions = GridRowsColumns.Rows.Define(Auto, Auto),
                                            RowSpacing = 0,
                                            ColumnSpacing = 8,

                                            Children =
                                            {
                                                new ShadowView<Frame>(12){
                                                    // The marker only appears in select-and-continue
                                                    // mode, and it is input transparent so that touches
                                                    // reach the row.
                                                    BackgroundColor = Color.White,
                                                    InputTransparent = true,
                                                    IsVisible = ViewModel.IsSelectAndContinue
                                                }.CenterVertical().Size(24).Padding(2).Invoke(x =>
                                                {
                                                    void UpdateMarker()
                                                    {
                                                        // Compares with Equals against SelectedOption, so an
                                                        // option with value equality is marked even when it
                                                        // is a different instance. While the row's context
                                                        // is not yet a TOption, the marker shows unselected.
                                                        var isSelected = ViewModel != null && x.BindingContext is TOption option && Equals(option, ViewModel.SelectedOption);
                                                        // The inner frame is replaced on each update rather
                                                        // than restyled: filled with the accent colour and a
                                                        // check glyph when selected, white with an accent
                                                        // border otherwise.
                                                        x.Content = new Frame
                                                        {
                                                            CornerRadius = 12,
                                                            Padding = 0,
                                                            HasShadow = false,
                                                            BackgroundColor = isSelected ? Styles.Instance.AppColours.Accent : Color.White,
                                                            BorderColor = Styles.Instance.AppColours.Accent,
                                                            Content = new Label { IsVisible = isSelected, Text = "\uF00C", TextColor = Color.White, FontFamily = "fa6-regular", FontSize = 16 }.Fill().TextCenter().Fill()
                                                        }.Fill();
                                                    }

                                                    // Redraws on every selection change and once right
                                                    // away on subscribe. The handler below covers a row
                                                    // that receives or changes its option after it was
                                                    // created.
                                                    var d = ViewModel.WhenAnyValue(vm => vm.SelectedOption).Subscribe(_ => UpdateMarker());
                                                    x.BindingContextChanged += (_, __) => UpdateMarker();

                                                    // Disposed together with the view model's other
                                                    // subscriptions.
                                                    ViewModel.Disposables.Add(d);
                                                }),

                                                new Label { FontFamily = "Regular", FontSize = 18 }.CenterVertical().Column(1).Bind(
                                                    Label.TextProperty,
                                                    ".",
                                                    convert: (TOption option) => ViewModel?.Configuration?.TitleForOption?.Invoke(option) ?? option?.ToString())
                                                .Bind(
                                                    Label.TextColorProperty,
                                                    ".",
                                                    convert: (TOption option) => ViewModel?.Configuration?.ColorForOption?.Invoke(option) ?? Styles.Instance.AppColours.TextColour),

                                                new Label { IsVisible = ViewModel.Configuration.SubtitleForOption != null, FontFamily = "Regular", FontSize = 14, TextColor = Styles.Instance.AppColours.GreyWeb }.Column(1).Row(1).CenterVertical().Bind(
                                                    Label.TextProperty,
                                                    ".",
                                                    convert: (TOption option) => ViewModel?.Configuration?.SubtitleForOption?.Invoke(option) ?? null),
                                            }
                                        }.WithNativeTouchEffect(ViewModel.SelectOptionCommand);
                                    // The returned row carries a native touch effect that runs
                                    // SelectOptionCommand. Its title falls back to the option's
                                    // ToString, and its colour to the default text colour, when
                                    // the configuration gives no mapping.
                                    return content;
                                })
                            }.Bind(BindableLayout.ItemsSourceProperty, "Configuration.Options")
                        }.Margin(16, 0).Row(3),
                        new Button
                        {
                            IsVisible = ViewModel?.IsSelectAndContinue ?? false,
                            Text = ViewModel?.Configuration?.ContinueText,
                            Command = ViewModel?.ContinueCommand
                        }.Margin(16, 0).Height(44).FillHorizontal().Row(4).Assign(out ContinueButton),
                        new Label
                        {
                            IsVisible = ViewModel?.Configuration?.AllowCancel ?? false,
                            Text = "\uF00D",
                            FontFamily = "fa6-regular",
                            FontSize = 18,
                            TextColor = Styles.Instance.AppColours.GreyWeb,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            BackgroundColor = Color.Transparent
                        }.Size(40).Top().End().WithNativeTouchEffect(ViewModel.CancelCommand)
                    }
                };

            // The prompt sits at the bottom of the backdrop with side margins of 16 and bottom
            // padding of 40, and is stored in _promptView for the animations. The continue button
            // shows only in select-and-continue mode, and the close glyph at the top right only
            // when cancelling is allowed.
            return prompt
                .Bottom()
                .Margin(16, 0)
                .Paddings(bottom: 40)
                .Assign(out _promptView);
        }

    }
}
