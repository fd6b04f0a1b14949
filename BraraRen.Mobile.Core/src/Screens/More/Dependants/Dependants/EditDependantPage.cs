/*
 * Lets the user edit a dependant. It builds a scrolling form with given name and surname entries,
 * a read-only NDSS number field, a generic-brand switch and a remove link, with an Update button
 * pinned below the form. Reactive subscriptions then link view model state to the page. The
 * constructor must build the content before setting up bindings, because the subscriptions use the
 * entry, button and frame fields that are assigned while the layout is built. While the view model
 * reports an update in progress, the page shows a busy indicator, hides the back button, slides
 * the button frame away and dims and locks the form.
 */
using System;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using Xamarin.Forms;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Controls;
using Xamarin.CommunityToolkit.Markup;
using BraraRen.Mobile.Core.Screens.Order.Checkout;
using CommunityToolkit.Mvvm.Input;
using ReactiveUI;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.More.Dependants.Dependants
{
    public class EditDependantPage : SelrefenDetailPage<EditDependantViewModel>
    {
        /// <summary>
        /// Captured with Assign during layout so the validation subscriptions can write messages
        /// straight onto these entries.
        /// </summary>
        public FormEntry GivenNameEntry;
        public FormEntry SurnameEntry;

        /// <summary>
        /// The white container around the Update button, kept so it can be slid down out of view
        /// while an update runs.
        /// </summary>
        View SaveButtonFrame;
        /// <summary>
        /// Assigned before AsyncWrapped and Margins are applied, so this holds the Button itself
        /// and not its wrapper.
        /// </summary>
        Button SaveButton;

        public override Color InnerBackgroundColour => Color.White;

        protected override bool ExpectedPresentationIsTabbedHint => true;

        public EditDependantPage(EditDependantViewModel viewModel, IStyles styles)
            : base(viewModel, styles)
        {
            SetHeaderStyle(SelrefenDetailPageHeaderStyle.MoreWithoutMy, "Family Mode ™");

            // Must run before SetBindings, since every subscription there dereferences fields that
            // stay null until this layout is built.
            SetContent();
            SetBindings();
        }

        void SetBindings()
        {
            // Worked case: IsUpdating true shows the opaque running indicator, fades the back
            // button to 0 over 100 ms and lets taps pass through it, moves the frame 100 units
            // down over 250 ms, and sets the form to half opacity with input blocked. False
            // reverses each step.
            this.WhenAnyValue(x => x.ViewModel.IsUpdating)
                .Subscribe(x =>
                {
                    BusyIndicator.IsVisible = x;
                    BusyIndicator.IsRunning = x;
                    BusyIndicator.Opacity = x ? 1 : 0;

                    TopHeaderBackButtonView.FadeTo(x ? 0 : 1, 100);
                    TopHeaderBackButtonView.InputTransparent = x;

                    SaveButtonFrame.TranslateTo(0, x ? 100 : 0, 250);
                    Content.Opacity = x ? 0.5 : 1;
                    Content.InputTransparent = x;

            }).DisposeWith(Disposables);



            // Skip(1) drops the value WhenAnyValue emits on subscribing, so a field shows no
            // message until its validation state actually changes. A Failed state maps to the
            // rule's description, and any other state clears the message to null.
            this.WhenAnyValue(x => x.ViewModel.GivenNameValidation.State)
                .Skip(1)
                .Select(x => x == Helpers.Validation.ValidationState.Failed)
                .Subscribe(x =>
                {
                    GivenNameEntry.ValidationMessage = x ? ViewModel.GivenNameValidation.Description : null;
                });

            this.WhenAnyValue(x => x.ViewModel.SurnameNameValidation.State)
                .Skip(1)
                .Select(x => x == Helpers.Validation.ValidationState.Failed)
                .Subscribe(x =>
                {
                    SurnameEntry.ValidationMessage = x ? ViewModel.SurnameNameValidation.Description : null;
                });

            this.WhenAnyValue(x => x.ViewModel.CanSave)
                .Subscribe(x =>
                {
                    // Each CanSave change applies a fresh "Update" state, Primary when saving is
                    // allowed and Disabled otherwise. Every returned disposable is added to
                    // Disposables.
                    SaveButton.SetState(new SelrefenButtonState(x ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Disabled, "Update")).DisposeWith(Disposables);
                });

        }

        void SetContent()
        {
            // Row 0 (star) takes the remaining height for the scrolling form, and row 1 (auto)
            // keeps the button frame outside the scroll view so it stays visible at the bottom.
            Content = new Grid
            {
                BackgroundColor = Styles.AppColours.BackgroundColour,
                RowDefinitions = Rows.Define(Star, Auto),
                Children =
                {
                    new ScrollView
                    {
                        // Two equal columns place the name entries side by side, while later items
                        // span both columns with Column(0,2). The NDSS entry cannot be typed into,
                        // so taps on it reach SetNdssNumberCommand through the native touch
                        // effect, as they do on the "Update NDSS Number" label. That label is
                        // visible only when NdssNumber is non-null.
                        Content = new Grid
                        {
                            RowSpacing = 10, 
                            ColumnSpacing = 10,
                            Padding = new Thickness(20, 20, 20, 40),
                            RowDefinitions = Rows.Define(Auto, Auto, Auto, Auto, Auto, Auto, Auto),
                            ColumnDefinitions = Columns.Define(Star, Star),
                            Children =
                            {
                                new FormEntry("Given Name*")
                                {
                                }
                                .Bind(FormEntry.TextProperty, "GivenName")
                                .Assign(out GivenNameEntry)
                                .Row(0).Column(0),


                                new FormEntry("Surname*")
                                {
                                }
                                .Bind(FormEntry.TextProperty, "Surname")
                                .Assign(out SurnameEntry)
                                .Row(0).Column(1),

                                new FormEntry("NDSS Number")
                                {
                                    Entry =
                                    {
                                        Keyboard = Keyboard.Create(KeyboardFlags.None),
                                        Placeholder = "Tap to add",
                                        IsEnabled = false,
                                    }
                                }.FillExpandHorizontal()
                                .WithNativeTouchEffect(ViewModel.SetNdssNumberCommand)
                                .Bind(FormEntry.TextProperty, "NdssNumber")
                                .Row(3).Column(0,2),
                                FormHelpers.FooterLabel("Update NDSS Number")
                                .WithNativeTouchEffect(ViewModel.SetNdssNumberCommand)
                                .Margins(0,-4,0,12)
                                .Bind(

                                    IsVisibleProperty, 
                                    "NdssNumber",
                                    convert: (string x) => x != null,
                                    mode: BindingMode.OneWay)
                                .Row(4).Column(0,2),

                                new Label{ Text = "Order Preference", FontSize = 14 }.Row(5),
                                new CheckoutConfirmationOptionFrameView
                                {
                                    TitleLabel = { Text = "Generic brand preferred" },
                                    SubtitleLabel = { Text = "Where appropriate, I would prefer a less expensive generic brand." },
                                    RightContentView = { Content = new Switch().Bind(nameof(ViewModel.PrefersGenerics)) }
                                }.Row(5).Column(0,2),


                                FormHelpers.FooterLabel("Remove").WithNativeTouchEffect(ViewModel.RemoveCommand).Row(6).Column(0,2)
                            }
                        }
                    }.Row(0),

                    new ContentView
                    {
                        BackgroundColor = Color.White,
                        Content = new Button
                        {
                            Text = "Update",
                            Command = ViewModel.SaveCommand
                        }
                        .SetStyle(SelrefenButtonStyle.Disabled)
                        .Assign(out SaveButton)
                        .AsyncWrapped()
                        .Margins(20, 10)
                    }
                    .Row(1)
                    .Assign(out SaveButtonFrame)
                }
            };
        }
    }
}
