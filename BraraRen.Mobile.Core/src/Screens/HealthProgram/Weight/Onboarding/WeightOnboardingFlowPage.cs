/*
 * Builds a multi-step onboarding page for the weight program: every step view sits in one grid
 * cell, and the view model's Step value picks which one is visible and takes touches. SetupContent
 * fills StepViews and FocusViews in matching order and assigns StepContentView and ContinueButton.
 * SetupBindings then indexes into those lists by the Step value cast to int. The Next button's
 * look follows the entered weight or waist once those steps are reached. The step area fades in
 * when the page appears and fades out when the view model calls its AnimateOut delegate.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.Weight.Onboarding
{
    public class WeightOnboardingFlowPage : SelrefenDetailPage<WeightOnboardingFlowViewModel>
    {
        /// <summary>
        /// Names the rows of the outer grid: Content takes the remaining height (Star), and the
        /// skip label and Next button rows size to their content (Auto).
        /// </summary>
        public enum Row
        {
            Content,
            SkipButton,
            ContinueButton,
        }

        /// <summary>
        /// One view per step, in the order the steps are added in SetupContent; the Step value is
        /// cast to int and used as an index here, so this order must match the order of the page
        /// values.
        /// </summary>
        public List<View> StepViews { get; set; } = new List<View>();
        ContentView StepContentView;
        /// <summary>
        /// Parallel to StepViews: measurement steps contribute their Entry rather than the whole
        /// step view, so focusing a step puts the cursor in its text field.
        /// </summary>
        public List<View> FocusViews { get; set; } = new List<View>();
        private Button ContinueButton;

        public WeightOnboardingFlowPage(WeightOnboardingFlowViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, "Setup program");

            // SetupContent must run first, because SetupBindings indexes the lists it fills and
            // uses ContinueButton, which is only assigned there.
            SetupContent();
            SetupBindings();

            // For the WeightOnboardingFlowDonePage subclass, the base grid and Next button start
            // fully transparent instead of fading out later.
            if (this is WeightOnboardingFlowDonePage)
            {
                BaseGrid.Opacity = 0;
                ContinueButton.Opacity = 0;
            }
        }

        void SetupBindings()
        {
            this.WhenAnyValue(x => x.ViewModel.Step)
                .Subscribe(x => {
                    var i = (int)x;
                    for (var j = 0; j < StepViews.Count; j++)
                    {
                        // All step views overlap in the same cell, so the hidden ones are also
                        // made input transparent; otherwise an invisible step could swallow taps
                        // meant for the visible one.
                        StepViews[j].Opacity = j == i ? 1 : 0;
                        StepViews[j].InputTransparent = !(j == i);
                    }

                    // The preparing and done steps hide the base grid and the Next button with a
                    // 250 ms fade; every other step fades them back to full opacity.
                    BaseGrid.FadeTo(x == WeightOnboardingFlowViewModel.Page.PreparingProgram || x == WeightOnboardingFlowViewModel.Page.Done ? 0 : 1, 250);
                    ContinueButton.FadeTo(x == WeightOnboardingFlowViewModel.Page.PreparingProgram || x == WeightOnboardingFlowViewModel.Page.Done ? 0 : 1, 250);
                }).DisposeWith(ViewModel.Disposables);

            // Step changes are throttled by 50 ms on the UI thread before focusing, so rapid step
            // changes focus only the latest step's view. For example, Step with int value 2
            // focuses FocusViews[2], the weight entry.
            this.WhenAnyValue(x => x.ViewModel.Step).ThrottleToUI(_ => TimeSpan.FromMilliseconds(50))
                .Select(x => FocusViews[(int)x])
                .Subscribe(x => x.Focus());

            // Hands the page's fade-out to the view model as a delegate, so the view model can
            // await the animation.
            ViewModel.AnimateOut = async (x) =>
            {
                await AnimateOut(x);
            };
        }

        void SetupContent() 
        {
            this.Content = new KeyboardView
            {
                RowDefinitions = Rows.Define((Row.Content, Star), (Row.SkipButton, Auto), (Row.ContinueButton, Auto)),
                RowSpacing = 12,
                Children =
                {
                    new ContentView
                    {
                        // Starts transparent; AnimateIn fades it to full opacity when the page
                        // appears.
                        Opacity = 0,
                        Content = new Grid
                        {
                            Children =
                            {
                                new Label { Text = "WeightOnboardingFlow", InputTransparent = false, Opacity = 0 }
                                    .Bind(Label.TextProperty, "Step")
                                    .BindTapGesture("NextCommand")
                                    .Center(),

                                // STEP 1
                                ImageWithTextView("program-weight-frame-1", "Congratulations on taking the first step!", "Over the next 6 months, we’ll send you reminders to guide you through your weight loss journey. At the start of your journey you can expect regular check-ins from us. Then, as you begin achieving your goals, we will send weekly and later, monthly check-ins.")
                                   .AddTo(StepViews).AddTo(FocusViews),

                                // STEP 2
                                ImageWithTextView("program-weight-frame-2", "Let’s start with your measurements", "Tracking your weight allows you to monitor your progress. But it's not the only thing which can help.\n\nYour measurements may give more information to your healthcare professional, which lets them provide you with the most appropriate advice and support.")
                                   .AddTo(StepViews).AddTo(FocusViews),

                                // STEP 3
                                MeasurementView("weight", "kg", "CurrentWeight", doValidate: x => {
                                    // Blank input returns null, meaning no error. Otherwise "abc"
                                    // gives the valid-number message, "-5" the positive-number
                                    // message, "300" (above 250) or "15" (below 20) the kilograms
                                    // message, and "72.5" passes with null.
                                    if (string.IsNullOrWhiteSpace(x)) return null;
                                    return !double.TryParse(x?.Trim(), out var val) ? "Please enter a valid number" :
                                        val < 0 ? "Please enter a positive number" :
                                        (val < 20 || val > 250) ? "Please check you're entering your weight in kilograms" :
                                        (string)null;
                                })
                                   .AddTo(StepViews),

                                MeasurementView("waist circumference", "cm", "CurrentWaist", "ShowHowToMeasureWaistCommand", doValidate: x => {
                                    if (string.IsNullOrWhiteSpace(x)) return null;
                                    // Same rules as the weight check with a centimetre message:
                                    // "260" fails the 20–250 range, "90" passes.
                                    return !double.TryParse(x?.Trim(), out var val) ? "Please enter a valid number" : val < 0 ? "Please enter a positive number" : (val < 20 || val > 250) ? "Please check you're entering your waist in centimetres" : (string)null;
                                })
                                   .AddTo(StepViews),

                                // Step 4
                                GettingReadyView()
                                   .AddTo(StepViews).AddTo(FocusViews),

                                 // Step 5
                                 DoneView()
                                   .AddTo(StepViews).AddTo(FocusViews),
                            }
                        }
                    }
                    .Row(0)
                    .Assign(out StepContentView),
                    new Label
                        {
                            Text = "Skip, I'll add this later"
                        }.Font(size: 14)
                        .Center().TextCenter()
                        .Row(Row.SkipButton)
                        .Bind(Label.OpacityProperty, "DisplaySkipButton", convert:(bool x) => x ? 1 : 0)
                        .BindTapGesture("SkipCommand"),
                    new Button { Text = "Next" }
                        .SetStyle(SelrefenButtonStyle.Primary)
                        .Row(Row.ContinueButton)
                        .Bind("NextCommand")
                        .Margin(20, 0)
                        .Assign(out ContinueButton),
                }
            }.FillExpand();

            // Take(1) makes sure the inner CurrentWeight subscription is created once, the first
            // time the weight step is reached. A weight that is null or not above zero switches
            // the button to the Disabled style; this rule changes only the style, not IsEnabled.
            this.WhenAnyValue(x => x.ViewModel.Step).Where(x => x == WeightOnboardingFlowViewModel.Page.MeasureWeight).Take(1).Subscribe(a => {
                this.WhenAnyValue(x => x.ViewModel.CurrentWeight).Select(w => w.HasValue && w.Value > 0).Subscribe(x => ContinueButton.SetStyle(x ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Disabled));
            });
            // For the waist step the same check also sets IsEnabled, so the Next button stops
            // responding while CurrentWaist is null or not above zero.
            this.WhenAnyValue(x => x.ViewModel.Step).Where(x => x == WeightOnboardingFlowViewModel.Page.MeasureWaist).Take(1).Subscribe(a => {
                this.WhenAnyValue(x => x.ViewModel.CurrentWaist).Select(w => w.HasValue && w.Value > 0).Subscribe(x => { ContinueButton.SetStyle(x ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Disabled); ContinueButton.IsEnabled = x; });
            });
        }

        /// <summary>
        /// A bold label above a running activity indicator scaled to twice its size, shown while
        /// the program is prepared.
        /// </summary>
        StackLayout GettingReadyView()
        {
            var view = new StackLayout
            {
                Spacing = 64,
                Children = {
                    new Label { Text = "Preparing your program..." }.Font("Bold", 24),
                    new ActivityIndicator { Color = Styles.AppColours.Primary, Scale = 2, IsRunning = true }
                },
            }.Center();

            return view;
        }

        /// <summary>
        /// Same layout as the preparing view, but the indicator stays transparent, so the label
        /// sits in the same place without a visible spinner.
        /// </summary>
        StackLayout DoneView()
        {
            var view = new StackLayout
            {
                Spacing = 64,
                Children = {
                    new Label { Text = "Ready to go!" }.Font("Bold", 24),
                    new ActivityIndicator { Color = Styles.AppColours.Primary, Scale = 2, IsRunning = true, Opacity = 0 }
                },
            }.Center();

            return view;
        }

        /// <summary>
        /// The "How to measure" row binds both visibility and tap to the given command name; with
        /// no name it binds to the path "nothing", and the entry grid gets a 12-unit top margin
        /// instead of 0.
        /// </summary>
        public View MeasurementView(string measurementName, string measurementUnit, string bindMeasurement, string bindHowToCommand = null, Func<string, string> doValidate = null)
        {
            var view = new StackLayout()
            {
                Spacing = 0,
                Children = {
                    new Label { Text = "What's your current " + measurementName + "?" }.Font("Semibold", 24).Left().TextLeft(),
                    new StackLayout {
                        Padding = new Thickness(0, 12),
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 12,
                        Children = {
                            new Label { Text = "How to measure" }.Font("Regular", 16).CenterVertical().TextCenterVertical(),
                            new Label { Text = "\uF05A" }.Font("fa6-solid", size: 14).CenterVertical().TextCenterVertical(),
                        }
                    }
                    .Bind(IsVisibleProperty, bindHowToCommand ?? "nothing", convert: (object x) => x != null)
                    .BindTapGesture(bindHowToCommand ?? "nothing"),
                    new Grid()
                    {
                        ColumnDefinitions = GridRowsColumns.Columns.Define(100, Star),
                        ColumnSpacing = 16,
                        Children = {
                            new FormEntry(false)
                            {
                                // The entry's text binds to a nullable double: " 72.5 " trims and
                                // parses to 72.5, while text that fails to parse, such as "7a",
                                // writes null back to the view model.
                                Entry =
                                {
                                    Keyboard = Keyboard.Numeric,
                                },
                                DoValidate = doValidate
                            }
                                .Column(0, 2).Do(x => x.OuterFrame.Left().Width(100))
                                .Do(x => x.Entry.AddTo(FocusViews))
                                .Bind(FormEntry.TextProperty, bindMeasurement, convert: (double? v) => v is null ? null : v.ToString(), convertBack: (string mstring) => double.TryParse(mstring?.Trim(), out var d) ? d : (double?)null),
                            new Label { Text = measurementUnit }.Font("Semibold", 20).Left().Top().Margins(top: 20).Column(1)
                                    .Do(x => { if (IsAndroid) x.CenterVertical(); }),
                        }
                    }.Margins(top: bindHowToCommand == null ? 12 : 0)
                }
            }.Padding(20);

            return view;
        }

        /// <summary>
        /// An image scaled to fit a 100-unit height, a bold title and body text, padded 20 units on
        /// the sides and 40 units top and bottom.
        /// </summary>
        public View ImageWithTextView(string imageName, string title, string text)
        {
            var view = new StackLayout
            {
                Padding = new Thickness(20, 40),
                Children = {
                    new FFImageLoading.Forms.CachedImage() {
                        Source = Images.Named(imageName),
                        Aspect = Aspect.AspectFit
                    }
                    .CenterHorizontal().Height(100)
                    .Margins(bottom: 50),
                    new Label { Text = title }.Font("Semibold", 24).Left().TextLeft()
                        .Margins(bottom: 8),
                    new Label { Text = text}.Font("Regular", 16).Left().TextLeft(),
                }
            };

            return view;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The fade-in is started without being awaited, so OnAppearing returns before the 500
            // ms animation ends.
            AnimateIn();
        }

        public async Task AnimateOut(bool fast)
        {
            // With fast set, the duration is 0, so the step area disappears at once; otherwise it
            // fades out over 500 ms.
            await StepContentView.FadeTo(0, fast ? 0u : 500u, Easing.SinIn);
        }

        public async Task AnimateIn()
        {
            await StepContentView.FadeTo(1, 500, Easing.SinOut);
        }
    }
}
