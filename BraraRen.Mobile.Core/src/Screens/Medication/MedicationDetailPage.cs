/*
 * Builds a medication detail screen with three tabs (Details, History and Preferences), a white
 * tab strip under a compact header, and a QR image at the header's right. The constructor builds
 * the layout first and then wires reactive bindings, so the tab strip and busy indicator exist
 * before anything observes them. Each tab item only supplies a header and a content factory. When
 * the selected index changes, the chosen item's factory fills one shared content area below the
 * strip. The Add to Order button lives inside the Details content and is restyled from the view
 * model's orderable state while the first tab is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using FFImageLoading.Forms;
using Humanizer;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Medication.Models;
using BraraRen.Mobile.Core.Screens.Medication.Views;
using OneOf;
using ReactiveUI;
using Sharpnado.MaterialFrame;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Medication
{

    /// <summary>
    /// Most bindings use string paths rooted at the view model, such as "Medication.Disabled".
    /// Sub-views that rebind BindingContext to ViewModel.Medication use paths relative to that
    /// object instead.
    /// </summary>
    public class MedicationDetailPage : SelrefenDetailPage<MedicationDetailViewModel>
    {
        /// <summary>
        /// Host for whichever tab content is selected. The tab strip shows only headers, so every
        /// tab's body is swapped in here.
        /// </summary>
        ContentView? BottomContentView;    
        /// <summary>
        /// Assigned inside SetContent through Assign(out ...). SetBindings observes its
        /// SelectedIndex, so SetContent must run first.
        /// </summary>
        Xamarin.CommunityToolkit.UI.Views.TabView? TabStrip;
        /// <summary>
        /// Assigned when the Details content is first built.
        /// </summary>
        MedicationDetailSupplyPill? SupplyTrackingView;

        /// <summary>
        /// These wrappers are read through .Value in SetContent, so all three tab items are created
        /// while the page is constructed.
        /// </summary>
        Lazy<LazyTabViewItem> DetailsTabViewItem;
        Lazy<LazyTabViewItem> HistoryTabViewItem;
        Lazy<LazyTabViewItem> PreferencesTabViewItem;

        ContentView TabStripHolder;

        /// <summary>
        /// Stays null until GetDetailsView runs. The orderable-state subscription checks for null
        /// before touching it.
        /// </summary>
        Button AddToOrderButton;

        protected override bool ExpectedPresentationIsTabbedHint => true;

        /// <summary>
        /// Prefixed to reminder flag names to form paths such as
        /// "Medication.ReminderPreferences.ScriptRenewalReminder".
        /// </summary>
        const string ReminderPreferenceBindingPrefix = "Medication.ReminderPreferences.";

        protected override bool IncludeBottomPadding => false;

        public MedicationDetailPage(MedicationDetailViewModel viewModel, BraraRen.Mobile.Core.Style.IStyles styles) : base(viewModel, styles)
        {
            // The status bar takes the accent colour before any content is built.
            StatusBarColor = Styles.AppColours.Accent;

            // The order matters here. SetBindings subscribes to TabStrip.SelectedIndex and
            // BottomContentView, and both are only assigned during SetContent.
            SetContent();
            SetBindings();
        }

        void SetBindings()
        {
            // Runs on the first value and on every change of ViewModel.Medication, so the header
            // title follows the brand name. A null medication gives a null title through the ?.
            // operator.
            this.WhenAnyValue(x => x.ViewModel.Medication)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x =>
            {   
                // After the header style is applied, the subscription places the first header
                // child and the busy indicator. Each Medication change repeats this.
                SetHeaderStyle(
                    SelrefenDetailPageHeaderStyle.CompactWithRightContentAndBusyIndicator,
                    x?.Medication.BrandName);

                (TopHeaderContent as StackLayout).Children[0].Top().Invoke(a =>
                {
                    // The first header child is top-aligned, with a 4-unit downward shift on
                    // non-Android platforms and none on Android. This assumes TopHeaderContent is
                    // a StackLayout with at least one child, because the as cast yields null
                    // otherwise.
                    a.TranslationY = IsAndroid ? 0 : 4;
                });

                // The busy indicator is white, shifted down 6 units, top-aligned, and forced
                // visible and opaque. Whether it spins is governed separately by the IsRunning
                // binding at the end of SetBindings.
                BusyIndicator.Color = Color.White;
                BusyIndicator.TranslationY = 6;
                BusyIndicator.IsVisible = true;
                BusyIndicator.Opacity = 1;
                BusyIndicator.Top();
            });

            // WhenAnyValue emits the current index immediately, which is 0 from SetContent. So the
            // Details content is placed on construction, and later index changes swap the body.
            // Indices below zero and an empty item list are filtered out before indexing TabItems.
            // The second DistinctUntilChanged compares items, so a repeated emission for the same
            // tab does not call GetContent again.
            this.WhenAnyValue(x => x.TabStrip.SelectedIndex)
                    .DistinctUntilChanged()
                    .Do((int x) => { })
                    .Where(x => TabStrip.TabItems.Any())
                    .Where(x => x >= 0)
                    .Select(x => TabStrip.TabItems[x])
                    .OfType<LazyTabViewItem>()
                    .DistinctUntilChanged()
                    .Do((LazyTabViewItem x) => { })
                    .Subscribe(x =>
                    {
                        // For cached tabs this reattaches the same view instance. For History,
                        // GetContent builds a new view on each selection.
                        BottomContentView.Content = x.GetContent();
                    });

            // Combines the selected tab index and the orderable state, and ignores emissions
            // unless the Details tab (index 0) is selected. For example, switching from History
            // back to Details re-emits with Item1 0, and the button is restyled from the current
            // state.
            this.WhenAnyValue(x => x.TabStrip.SelectedIndex, 
                              x => x.ViewModel.OrderableState)
                .Where(x => x.Item1 == 0)
                .Select(x => x.Item2)
                .Subscribe(x => {

                    // The first emission can arrive before GetDetailsView has assigned the button.
                    // Once Details has been built, the cached instance keeps the button alive.
                    if(AddToOrderButton == null)
                    {
                        return;
                    }

                    // NotOrderable and OrderPending both give the disabled style, InOrder gives
                    // secondary and NotInOrder gives primary. A new state value needs an arm in
                    // both switches, because a switch expression with no matching arm throws.
                    AddToOrderButton.SetStyle(x switch {
                        MedicationDetailInOrderState.NotOrderable => Scene.Models.SelrefenButtonStyle.Disabled,
                        MedicationDetailInOrderState.OrderPending => Scene.Models.SelrefenButtonStyle.Disabled,
                        MedicationDetailInOrderState.InOrder => Scene.Models.SelrefenButtonStyle.Secondary,
                        MedicationDetailInOrderState.NotInOrder => Scene.Models.SelrefenButtonStyle.Primary
                    });

                    // The label follows the same four states as the style above, so a pending
                    // order shows "Order Pending" on a disabled button.
                    AddToOrderButton.Text = x switch {
                        MedicationDetailInOrderState.NotOrderable => "Not orderable",
                        MedicationDetailInOrderState.OrderPending => "Order Pending",
                        MedicationDetailInOrderState.InOrder => "Remove from order",
                        MedicationDetailInOrderState.NotInOrder => "Add to order"
                    };

                });

            // The spinner runs while the view model reports IsBusy.
            BusyIndicator.Bind(
                ActivityIndicator.IsRunningProperty,
                nameof(ViewModel.IsBusy));
        }

        /// <summary>
        /// Builds the header's right-side QR image, the three tab items and the page body. The body
        /// is a vertical stack: a white row holding the tab strip, then the expanding content host.
        /// </summary>
        private void SetContent()
        {
            // The QR image is shown only when the prescription token is non-empty and not
            // whitespace. Its source is rebuilt from ViewModel.GetQRRenderStream on each token
            // change, and tapping it runs ViewElectronicPrescriptionDetailsCommand.
            var rightCache = new CachedImage { IsVisible = false }
                .Top()
                .Right()
                .Bind(
                IsVisibleProperty,
                "Medication.ElectronicPrescriptionToken",
                convert: (string token) => !String.IsNullOrWhiteSpace(token))
                .Bind(
                CachedImage.SourceProperty,
                "Medication.ElectronicPrescriptionToken",
                convert: (string token) => ImageSource.FromStream(ViewModel.GetQRRenderStream(token)))
                .BindTapGesture(nameof(ViewModel.ViewElectronicPrescriptionDetailsCommand));

            RightContentView = rightCache;

            // Details and Preferences are built once and reused. History passes cache: false, so
            // its list is recreated every time the tab is chosen.
            DetailsTabViewItem = new Lazy<LazyTabViewItem>(() => TabViewElement("Details", GetDetailsView, cache: true));
            HistoryTabViewItem = new Lazy<LazyTabViewItem>(() => TabViewElement("History", GetHistoryView, cache: false));
            PreferencesTabViewItem = new Lazy<LazyTabViewItem>(() => TabViewElement("Preferences", GetPreferencesView, cache: true));

            var stackLayout = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    new StackLayout
                    {
                        // The tab strip's holder row is white to match the tab strip.
                        BackgroundColor = Color.White,
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Xamarin.CommunityToolkit.UI.Views.TabView
                            {
                                // Transitions are off, and the tabs carry no bodies of their own.
                                // SelectedIndex 0 makes Details the initial tab that the
                                // SelectedIndex pipeline picks up.
                                BackgroundColor = Color.White,
                                Padding = -4,
                                IsTabTransitionEnabled = false,
                                TabStripPlacement = Xamarin.CommunityToolkit.UI.Views.TabStripPlacement.Top,
                                TabItems =
                                {
                                    DetailsTabViewItem.Value,
                                    HistoryTabViewItem.Value,
                                    PreferencesTabViewItem.Value
                                },
                                SelectedIndex = 0
                            }
                            .Assign(out TabStrip)
                        }
                    }
                }
            };

            // FillExpand lets the content host take the remaining height below the tab strip.
            stackLayout.Children.Add(
                new ContentView()
                    .Assign(out BottomContentView)
                    .FillExpand());

            // The stack is assigned as the page content.
            Content = stackLayout;
        }

        /// <summary>
        /// Shows either a message or the dispensed script list. Both are driven by
        /// Medication.HasAnyDispensedScripts, with the message bound to its inverse, so only one is
        /// visible at a time. Each list item binds to a script DTO: the name spans both columns,
        /// and two icon-font glyphs in column 0 label the supply line and the store line.
        /// </summary>
        View GetHistoryView()
        {
            return new Grid
            {
                Children =
                {
                    new Label
                    {
                        // Visible only when the medication has no dispensed scripts.
                        Text = "No prescription history is associated with this medication.",
                        FontSize = 14
                    }
                    .Margin(20, 10)
                    .Left()
                    .Bind(
                        IsVisibleProperty,
                        "Medication.HasAnyDispensedScripts",
                        convert: (bool x) => !x),

                    new CollectionView
                    {
                        Header = new BoxView { }.Height(9),
                        ItemTemplate = new DataTemplate(() =>
                        {
                            // Each item is a flat MaterialFrame with 19-unit side insets and a
                            // 10-unit gap below. The empty 9-high header gives the first card the
                            // same top spacing.
                            return new ContentView
                            {
                                Content = new MaterialFrame
                                {
                                    Elevation = 0,
                                    Content = new Grid
                                    {
                                        RowSpacing = 8,
                                        ColumnSpacing = 8,
                                        RowDefinitions = Rows.Define(Auto, Auto, Auto),
                                        ColumnDefinitions = Columns.Define(Auto, Star),
                                        Children =
                                        {
                                            new Label
                                            {
                                                // The script name sits in row 0 across both grid
                                                // columns.
                                                FontSize = 14,
                                                FontFamily = "Semibold",
                                            }
                                            .Left()
                                            .Top()
                                            .Row(0).Column(0, 2)
                                            .Bind(
                                             Label.TextProperty,
                                             nameof(BraraRen.DTO.Medication.CustomerMedicationScriptDTO.Name)),

                                            new Label
                                            {
                                                FontFamily = "fa6-solid",
                                                Text = "\uF486",
                                                FontSize = 14
                                            }
                                            .CenterHorizontal()
                                            .TextCenterHorizontal()
                                            .Row(1).Column(0),

                                            new Label
                                            {
                                                FontFamily = "fa6-solid",
                                                Text = "\uF54F",
                                                FontSize = 14
                                            }
                                            .CenterHorizontal()
                                            .TextCenterHorizontal()
                                            .Row(2).Column(0),

                                            new Label
                                            {
                                                FontSize = 14,
                                                FontFamily = "Regular",
                                            }
                                            .Row(1).Column(1)
                                            .Bind(
                                                Label.TextProperty,
                                                nameof(BraraRen.DTO.Medication.CustomerMedicationScriptDTO.SuppliedOn),
                                                mode: BindingMode.OneWay,
                                                convert: (DateTime? dt) => dt switch { DateTime _dt => "Dispensed " + _dt.ToShortDateString(), _ => "Not yet dispensed" }),

                                            new Label
                                            {
                                                FontSize = 14,
                                                FontFamily = "Regular",
                                            }
                                            .Row(2).Column(1)
                                            .Bind(
                                            Label.TextProperty,
                                            path: $"{nameof(BraraRen.DTO.Medication.CustomerMedicationScriptDTO.Store)}.Name",
                                            mode: BindingMode.OneWay)
                                        }
                                    }
                                }
                                .Padding(15, 10)
                            }
                            .Paddings(19, 0, 19, 10);
                        })
                    }
                    .FillHorizontal()
                    .Margin(0, 0)
                    .Top()
                    .Bind(
                         ItemsView.ItemsSourceProperty,
                         "Medication.DispensedScripts")
                    .Bind(
                        IsVisibleProperty,
                        "Medication.HasAnyDispensedScripts")
                }
            };

        }

        /// <summary>
        /// Shows a fixed message when Medication.Disabled is true, and otherwise a scrollable list
        /// of three sections: order, reminder and supply preferences. WithChildren gets null as its
        /// first argument here, where the Details view passes a divider factory. Each section is
        /// wrapped with OneOf.FromT1 as a group of views.
        /// </summary>
        View GetPreferencesView()
        {
            return new Grid
            {
                Children =
                {
                    new Label()
                    {
                        // Visible only for disabled medications. The scroll view below uses the
                        // inverse binding.
                        Text = "Preferences can not be changed for medications in your history.",
                        FontSize = 14
                    }
                    .Margin(20, 10)
                    .Left()
                    .Bind(
                        IsVisibleProperty,
                        "Medication.Disabled"),

                    new ScrollView
                    {
                        Padding = new Thickness(24,0),                        
                        Content = new StackLayout()
                            .WithChildren(
                                null,
                                OneOf.OneOf<View, IEnumerable<View>>.FromT1(Section(
                                    "ORDER PREFERENCES",
                                    new[]
                                    {
                                        BoolPreferenceFrame(
                                        new Label
                                        {
                                            FormattedText =
                                            new FormattedString
                                            {
                                                Spans =
                                                {                                                        
                                                    new Span { Text = "Generic brand preferred\r\n", FontFamily = "Semibold", FontSize = 14 },
                                                    new Span { Text = "I would prefer a less expensive\r\ngeneric brand of medication", FontFamily = "Regular", FontSize = 14 }
                                                }
                                            }
                                        }
                                        .CenterVertical()
                                        .Left(),
                                        $"{nameof(ViewModel.Medication)}.Substitutable", "ToggleMedicationGenericPreferenceCommand")
                                    }
                                )),

                                OneOf.OneOf<View, IEnumerable<View>>.FromT1(Section(
                                    "REMINDER PREFERENCES",
                                    BoolPreferenceFrame(
                                        "When I have no repeats remaining",
                                        ReminderPreferenceBindingPrefix + "ScriptRenewalReminder",
                                        "ToggleReminderPreferenceCommand",
                                        ReminderPreferenceKind.WhenNoRepeatsRemaining),

                                    QuantityBoolPreferenceFrame(new FormattedString
                                        {
                                            Spans =
                                            {
                                                new Span { Text = "On the " },

                                                new Span
                                                {
                                                    TextColor = Styles.AppColours.Accent,
                                                    FontFamily = "Semibold",
                                                    FontSize = 14
                                                }
                                                .Bind(
                                                    path: $"Medication.ReminderPreferences.CalendarReminderValue",
                                                    convert: (int? x) => (x ?? 25).Ordinalize()),

                                                new Span { Text = " of each month" }
                                            }
                                        },
                                        "SetReminderPreferenceValueCommand",
                                        $"Medication.ReminderPreferences.CalendarReminder",
                                        "ToggleReminderPreferenceCommand",
                                        ReminderPreferenceKind.OnDayOfMonth),

                                    QuantityBoolPreferenceFrame(new FormattedString
                                        {
                                            Spans =
                                            {
                                                new Span { Text = "Every " },

                                                new Span
                                                {
                                                    TextColor = Styles.AppColours.Accent,
                                                    FontFamily = "Semibold",
                                                    FontSize = 14
                                                }
                                                .Bind(
                                                    path: $"Medication.ReminderPreferences.PeriodicReminderValue",
                                                    convert: (int? x) => (x ?? 25).ToString("N0")),

                                                new Span { Text = " days" }
                                            }
                                        },
                                        "SetReminderPreferenceValueCommand", 
                                        $"Medication.ReminderPreferences.PeriodicReminder",
                                        "ToggleReminderPreferenceCommand",
                                        ReminderPreferenceKind.OnPeriodicDay),

                                    BoolPreferenceFrame(
                                        "When my supply is low",
                                        ReminderPreferenceBindingPrefix + "SupplyRenewalReminder",
                                        "ToggleReminderPreferenceCommand",
                                        ReminderPreferenceKind.WhenSupplyIsLow)
                                        .Bind(MaterialFrame.OpacityProperty, "Medication.IsTrackingSupply", mode: BindingMode.OneWay, convert: (bool tracking) => tracking ? 1d : 0.5)
                                        .Bind(MaterialFrame.InputTransparentProperty, $"Medication.IsTrackingSupply", mode: BindingMode.OneWay, convert: (bool tracking) => !tracking)
                                    )),
                                OneOf.OneOf<View, IEnumerable<View>>.FromT1(Section(
                                    "SUPPLY",
                                    PreferenceFrame(
                                        new Label
                                        {
                                            Text = "Days of supply per pack",
                                            FontSize = 14,
                                        }
                                        .Left()
                                        .CenterVertical()
                                        .TextCenterVertical(),
                                        new Label
                                        {
                                            TextColor = Styles.AppColours.Accent,
                                            FontSize = 20
                                        }
                                            .Right()
                                            .CenterVertical()
                                            .TextCenterVertical()
                                            .Bind(
                                                Label.TextProperty,
                                                $"Medication.Medication.Supply.Increment"))
                                    .BindTapGesture(
                                        nameof(ViewModel.SetDaysOfSupplyPerPackCommand)),
                                    "Medication.IsTrackingSupply")))
                    }
                    .Bind(IsVisibleProperty,
                        "Medication.Disabled",
                        convert: (bool x) => !x)
                }
            };
        }

        /// <summary>
        /// Prepends a header label with a 10-unit top margin to the given views, and adds a 5-unit
        /// bottom margin to the last view. At least one item is required, since Last throws on an
        /// empty array. For example, the reminder section yields five views: the header and four
        /// frames.
        /// </summary>
        View[] Section(string text, params View[] items)
        {
            // The header is built as a one-element array so it can be joined with the items by
            // Concat.
            var header = new[]
            {
                new Label()
                {
                    Text = text,
                    FontSize = 14,
                    CharacterSpacing = 0.25
                }
                .Margins(0, 10, 0, 0)
            };

            // ToArray copies the view references, so the margin set on items.Last() on the next
            // line also applies to the last element of result.
            var result = header.Concat(items).ToArray();
            items.Last().Margins(0, 0, 0, 5);

            return result;
        }

        /// <summary>
        /// Returns a header and one item whose IsEnabled and Opacity both follow
        /// enabledBindingPath. For example, when "Medication.IsTrackingSupply" is false, both are
        /// disabled at half opacity; when it is true, both are fully opaque.
        /// </summary>
        View[] Section(string text, View item, string enabledBindingPath)
        {
            // This array has no bottom-margin adjustment, unlike the params overload.
            return new[]
            {
                new Label
                {
                    // This header gets no character spacing, unlike the params overload's header.
                    Text = text,
                    FontSize = 14,
                }
                .Margins(0, 10, 0, 0)
                .Bind(IsEnabledProperty, enabledBindingPath)
                .Bind(OpacityProperty, enabledBindingPath, convert: (bool x) => x ? 1.0 : 0.5),

                item.Bind(IsEnabledProperty, enabledBindingPath)
                    .Bind(OpacityProperty, enabledBindingPath, convert: (bool x) => x ? 1.0 : 0.5)
            }
            .ToArray();
        }
    
        /// <summary>
        /// Two-row grid: a scrollable body that takes the remaining height, and a white footer
        /// holding the Add to Order button. Building this view assigns SupplyTrackingView and
        /// AddToOrderButton. Because the Details tab is cached, it runs once per page.
        /// </summary>
        View GetDetailsView()
        {        
            return new Grid
            {
                RowSpacing = 0,
                RowDefinitions = Rows.Define(Star, Auto),
                Children =
                {
                    new ScrollView
                    {
                        // The scroll body stacks the supply pill, a card of medication facts, and
                        // a "Remove medication" link that is hidden for disabled medications.
                        Padding = new Thickness(0, 10),
                        Content = new Grid
                        {
                            RowSpacing = 0,
                            RowDefinitions = Rows.Define(Auto, Auto, Auto),
                            Children = 
                            {
                                new MedicationDetailSupplyPill(ViewModel)
                                    .Bind(BindingContextProperty, nameof(ViewModel.Medication))
                                    .Bind(IsVisibleProperty, nameof(ViewModel.ShowSupplyTrackingEditor), source: ViewModel)
                                    .Margins(20, 0, 20, 12)
                                    .Top()
                                    .Assign(out SupplyTrackingView),

                                new MaterialFrame
                                {
                                    Elevation = 0,
                                    Content =
                                        new StackLayout()
                                        .WithChildren(
                                            () =>
                                            {
                                                // A 1-pixel grey line with a negative margin, passed
                                                // as WithChildren's first argument.
                                                return new BoxView()
                                                    .Height(1)
                                                    .BackgroundColor(Color.FromHex("#D7DAD7"))
                                                    .Margin(-10, 10);
                                            },

                                                OneOf.OneOf<View, IEnumerable<View>>.FromT1(MedicationFactoid("Repeats", $"RepeatsRemainingDisplay")),
                                                OneOf.OneOf<View, IEnumerable<View>>.FromT1(MedicationFactoid("Dosage Instructions", $"DosageInstructions")),
                                                OneOf.OneOf<View, IEnumerable<View>>.FromT1(MedicationFactoid("Prescribed for", $"PrescribedFor")),
                                                OneOf.OneOf<View, IEnumerable<View>>.FromT1(MedicationFactoid("Prescribed date", $"PrescribedOn")),
                                                OneOf.OneOf<View, IEnumerable<View>>.FromT1(MedicationFactoid("Order Information", $"OrderInformation")))
                                }
                                .Padding(15)
                                .Margins(20, 0, 20, 16)
                                .Row(1)
                                .Bind(BindingContextProperty, nameof(ViewModel.Medication)),

                                new Label
                                {
                                    Text = "Remove medication",
                                    InputTransparent = false,
                                    BackgroundColor = Color.Transparent,
                                    FontSize = 14,
                                    TextDecorations = TextDecorations.Underline,
                                }
                                .Margin(-10,-20)
                                .Padding(30, 20)
                                .Left()
                                .Top()
                                .Row(3)
                                .BindTapGesture(
                                    nameof(ViewModel.RemoveMedicationCommand))
                                .Bind(IsVisibleProperty,
                                "Medication.Disabled",
                                converter: new Xamarin.CommunityToolkit.Converters.InvertedBoolConverter())
                            }
                        }
                    }.Row(0),

                    new ContentView
                    {
                        BackgroundColor = Color.White,
                        Content = new Button
                        {
                            Text = "Add to Order",
                            Command = ViewModel.AddToOrderCommand
                        }
                            .Margins(20, 20, 20, 10)
                            .Assign(out AddToOrderButton)
                    }
                    .Row(1)
                }
            };            
        }
    
        /// <summary>
        /// Returns a title label and a value label, both bound to bindPath. Both are hidden while
        /// the value is null. The value text comes from convert when one is given, and otherwise
        /// from ToString. An empty string still counts as non-null, so the title shows above a
        /// blank value.
        /// </summary>
        private View[] MedicationFactoid(string title, string bindPath, Func<object, string> convert = null)
        {
            // The caller's BindingContext is ViewModel.Medication, so bindPath is relative to that
            // object.
            return new []
            {
                new Label
                {
                    // Titles use the grey web colour, while values keep the default text colour.
                    Text = title,
                    TextColor = Styles.AppColours.GreyWeb,
                    FontSize = 14
                }
                .Bind(
                    IsVisibleProperty,
                    bindPath,
                    convert: (object x) => x != null),
                new Label
                {
                    FontSize = 14
                }
                .Bind(
                    path: bindPath,
                    convert:  convert ?? ((object x) => x?.ToString()))
                .Bind(IsVisibleProperty,
                    bindPath,
                    convert: (object x) => x != null)
            };
        }
    
        /// <summary>
        /// Creates a tab header whose GetContent builds its body. With cache true, the first call
        /// runs viewBuilder and later calls return that same view. With cache false, each call runs
        /// viewBuilder again, and the Lazy is created but never read.
        /// </summary>
        LazyTabViewItem TabViewElement(string title, Func<View> viewBuilder, bool cache = true)
        {
            // The Lazy runs viewBuilder at most once, on first access to Value.
            var cachedView = new Lazy<View>(viewBuilder);

            // Selected and unselected headers share size 14 and differ in colour and font weight.
            return new LazyTabViewItem 
            { 
                GetContent = cache  ? () => cachedView.Value : viewBuilder,
                Text = title,
                FontFamily = "Regular",
                TextColorSelected = Styles.AppColours.Accent,
                TextColor = Styles.AppColours.GreyWeb,
                FontFamilySelected = "Semibold",
                FontSize = 14,
                FontSizeSelected = 14
            };
        }

        /// <summary>
        /// Like BoolPreferenceFrame, but the title label is tappable. Tapping it runs
        /// quantityCommand with toggleCommandArgument as the parameter, through path "." on that
        /// source, while the switch side still runs the toggle command.
        /// </summary>
        public View QuantityBoolPreferenceFrame(FormattedString title, string quantityCommand, string bindPath, string toggleCommandPath, object? toggleCommandArgument = null)
        {
            return BoolPreferenceFrame(
                new Label
                {
                    FormattedText = title,
                    FontSize = 14
                }
                .BindTapGesture(quantityCommand, parameterPath: ".", parameterSource: toggleCommandArgument)
                .Left()
                .CenterVertical()
                .TextCenterVertical(),
                bindPath,
                toggleCommandPath, 
                toggleCommandArgument);
        }

        /// <summary>
        /// Wraps a plain text title in a left-aligned, vertically centred label and defers to the
        /// View overload.
        /// </summary>
        public MaterialFrame BoolPreferenceFrame(string title, string bindPath, string toggleCommandPath, object? toggleCommandArgument = null)
        {
            return BoolPreferenceFrame(
                new Label
                {
                    Text = title,
                    FontSize = 14
                }
                .Left()
                .CenterVertical()
                .TextCenterVertical(),
                bindPath,
                toggleCommandPath, 
                toggleCommandArgument);
        }

        /// <summary>
        /// The switch only displays the bound value, because it is input-transparent. A transparent
        /// BoxView added after it in the same grid cell sits on top and takes the tap. The tap runs
        /// toggleCommandPath, so the view model flips the value and the switch follows through the
        /// binding. A non-null argument is sent as the command parameter via path "."; a null
        /// argument sends no parameter.
        /// </summary>
        public MaterialFrame BoolPreferenceFrame(View leftContent, string bindPath, string toggleCommandPath, object? toggleCommandArgument = null)
        {   
            var rightContent = new Grid
            {
                Children =
                {
                    new Switch
                    {
                        // Without this, touching the switch would change IsToggled directly and
                        // bypass the toggle command.
                        InputTransparent = true
                    }
                    .Center()
                    .Bind(bindPath),
                    new BoxView
                        {
                            BackgroundColor = Color.Transparent,
                            InputTransparent = false
                        }
                        .BindTapGesture(
                            toggleCommandPath,
                            parameterPath: toggleCommandArgument != null ? "." : null,
                            parameterSource: toggleCommandArgument)
                }
            };

            // The switch-and-overlay grid becomes the right-hand side of the standard frame.
            return PreferenceFrame(leftContent, rightContent);
        }

        /// <summary>
        /// Lays out the two views in a horizontal stack inside a flat MaterialFrame with 20
        /// horizontal and 10 vertical padding. The left view expands to fill the space and keeps a
        /// 10-unit gap before the right view. The right view is vertically centred and
        /// right-aligned.
        /// </summary>
        public MaterialFrame PreferenceFrame(View leftContent, View rightContent)
        {
            var frame = new MaterialFrame { Elevation = 0 };

            // Content is created as a StackLayout so the casts below always succeed.
            frame.Content = new StackLayout { Orientation = StackOrientation.Horizontal };

            ((StackLayout)frame.Content).Children
                .Add(leftContent
                    .FillExpandHorizontal()
                    .FillExpandVertical()
                    .Margins(0, 0, 10, 0));

            ((StackLayout)frame.Content).Children.Add(rightContent
                .CenterVertical()
                .Right());

            // Padding returns the same frame, so the caller receives the MaterialFrame built here.
            return frame.Padding(20, 10);
        }
    }
}
