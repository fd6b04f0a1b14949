/*
 * Builds a Xamarin.Forms detail page for one script group in C# markup. The page has three tabs
 * (Details, History and Preferences) and stays in step with its view model through ReactiveUI
 * subscriptions and data bindings. The tab strip holds only the tab headers: the selected item's
 * GetContent produces the tab's view, which is placed in a separate ContentView below the strip.
 * SetContent must run before SetBindings. The selected-index subscription fires at once for tab 0,
 * which builds the Details view and fills the button, frame and grid fields that the later
 * subscriptions dereference. The Details and Preferences views are built once per page and reused,
 * while the History view is rebuilt each time its tab is selected.
 */
using System;
using System.Linq;
using System.Threading;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using BraraRen.Mobile.Core.Screens.Scripts.Views;
using BraraRen.Mobile.Core.Style;
using NodaTime;
using Prism.Navigation;
using ReactiveUI;
using Sharpnado.MaterialFrame;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using TabViewItem = Xamarin.CommunityToolkit.UI.Views.TabViewItem;

namespace BraraRen.Mobile.Core.Screens.Scripts.ScriptGroupDetail;

/// <summary>
/// Detail page for a script group. Its layout is a white header area holding the tab strip, with
/// the selected tab's content stacked below it.
/// </summary>
public class ScriptGroupDetailPage : SelrefenDetailPage<ScriptGroupDetailViewModel>
{
    /// <summary>
    /// Holds the selected tab's view. The tab strip never hosts content itself; the SelectedIndex
    /// subscription swaps this view's Content instead.
    /// </summary>
    private ContentView BottomContentView;
    private TabView TabStrip;
    /// <summary>
    /// Lazy wrappers around the tab items. SetContent reads each Value straight away, so the items
    /// exist as soon as the page is built, but their content views are not built yet.
    /// </summary>
    private Lazy<LazyTabViewItem> DetailsTabViewItem;
    private Lazy<LazyTabViewItem> HistoryTabViewItem;
    private Lazy<LazyTabViewItem> PreferencesTabViewItem;
    private ContentView TabStripHolder;
    /// <summary>
    /// Assigned through Assign(out …) only when GetDetailsView runs, and null before that. The same
    /// holds for EscriptInfoFrame and ActionButtons.
    /// </summary>
    private Button AddToOrderButton;
    private Frame EscriptInfoFrame;
    private Grid ActionButtons;

    /// <summary>
    /// Reports true to the base page.
    /// </summary>
    protected override bool ExpectedPresentationIsTabbedHint => true;

    /// <summary>
    /// SetContent has to come first: SetBindings subscribes to TabStrip at once, and its initial
    /// emission builds the Details view, which assigns AddToOrderButton, EscriptInfoFrame and
    /// ActionButtons.
    /// </summary>
    public ScriptGroupDetailPage(ScriptGroupDetailViewModel viewModel, IStyles styles) : base(viewModel, styles)
    {
        StatusBarColor = Styles.AppColours.Accent;

        SetContent();
        SetBindings();
    }

    /// <summary>
    /// Wires the ReactiveUI subscriptions and one binding. Their order matters: the tab
    /// subscription must run before the LatestScript and IsReadOnly subscriptions, because those
    /// dereference fields that only the Details view assigns.
    /// </summary>
    private void SetBindings()
    {
        // The handler is marshalled to the captured synchronization context, so its UI changes run
        // on the thread that built the page.
        this.WhenAnyValue(x => x.ViewModel.Script)
            .ObserveOn(SynchronizationContext.Current!)
            .Subscribe(async x =>
            {
                // Uses the script group's own description and falls back to Current.Description
                // when that one is null. If Script itself is null, the header text is null.
                SetHeaderStyle(SelrefenDetailPageHeaderStyle.Warning, x?.ScriptGroup.Description ?? x?.ScriptGroup.Current.Description);
                (TopHeaderContent as StackLayout)!.Children[0].Top().Invoke(c => c.TranslationY = IsAndroid ? 0 : 4);
                // The busy indicator is restyled for the warning header each time Script changes,
                // so these settings win over any that were applied earlier.
                BusyIndicator.Color = Color.White;
                BusyIndicator.TranslationY = 6;
                BusyIndicator.IsVisible = true;
                BusyIndicator.Opacity = 1;
                BusyIndicator.Top();

                // Column(0, span) spans one column when the QR "Show" frame is visible beside the
                // button, and both columns otherwise. For example, CanShowQRCode true gives span 1
                // and leaves the Auto column for the frame, while false or a null Script gives
                // span 2.
                AddToOrderButton.Column(0, x?.CanShowQRCode == true ? 1 : 2);
            });

        // Selecting a tab shows its content. Negative indexes (no selection) and an empty item
        // list are ignored. The second DistinctUntilChanged compares tab items, so an index change
        // that maps to the same item does not call GetContent again. WhenAnyValue emits the
        // current index on subscription, which loads the Details tab right away.
        this.WhenAnyValue(x => x.TabStrip.SelectedIndex)
            .DistinctUntilChanged()
            .Where(x => x >= 0)
            .Where(x => TabStrip.TabItems.Any())
            .Select(x => TabStrip.TabItems[x])
            .OfType<LazyTabViewItem>()
            .DistinctUntilChanged()
            .Subscribe(x =>
            {
                // For a cached tab this returns the same view instance each time. For History it
                // builds a fresh one.
                BottomContentView.Content = x.GetContent();
            });

        // Re-evaluates when either the selected tab or OrderableState changes, but only while the
        // Details tab (index 0) is selected. Changes made on another tab are applied once the user
        // returns to Details, because that selection emits the latest OrderableState again.
        this.WhenAnyValue(x => x.TabStrip.SelectedIndex, x => x.ViewModel.OrderableState)
            .Where(x => x.Item1 == 0)
            .Select(x => x.Item2)
            .Subscribe(x =>
            {
                // Returns early while the Details view, which creates the button, has not been
                // built.
                if (AddToOrderButton == null) return;
                // Maps the order state to a button style. For example, InOrder gives the Secondary
                // style and NotInOrder gives Primary. Both NotOrderable and OrderPending give
                // Disabled; only the label text tells those two apart.
                AddToOrderButton.SetStyle(x switch
                {
                    ScriptInOrderState.InOrder => SelrefenButtonStyle.Secondary,
                    ScriptInOrderState.NotInOrder => SelrefenButtonStyle.Primary,
                    ScriptInOrderState.NotOrderable or ScriptInOrderState.OrderPending => SelrefenButtonStyle.Disabled
                });

                // Overwrites the "Add to Order" text set in GetDetailsView each time this
                // subscription fires.
                AddToOrderButton.Text = x switch
                {
                    ScriptInOrderState.InOrder => "Remove from order",
                    ScriptInOrderState.NotInOrder => "Add to order",
                    ScriptInOrderState.NotOrderable => "Not orderable",
                    ScriptInOrderState.OrderPending => "Order Pending"
                };
            });

        // The eScript token notice appears only when a supplied, unarchived eScript still has
        // supplies left.
        this.WhenAnyValue(x => x.ViewModel.LatestScript)
            .Subscribe(x =>
            {
                // The property pattern is false for a null LatestScript or a null Prescription. It
                // is also false when SuppliesRemaining is 0 or less, or when the state is anything
                // other than exactly "supplied" (the string comparison is case-sensitive).
                EscriptInfoFrame.IsVisible = x is
                {
                    SuppliesRemaining: > 0, 
                    IsEscript: true, 
                    IsArchived: false,
                    Prescription:
                    {
                        State: "supplied"
                    }
                };
            });

        // Hides the Archive, Delete and Restore buttons in read-only mode. This sits on top of any
        // visibility bindings those buttons have themselves, because hiding the grid hides its
        // children.
        this.WhenAnyValue(x => x.ViewModel.IsReadOnly)
            .Subscribe(x =>
            {
                ActionButtons.IsVisible = !x;
            });

        // The path is resolved against the indicator's binding context, so the spinner runs while
        // IsBusy is true.
        BusyIndicator.Bind(ActivityIndicator.IsRunningProperty, nameof(ScriptGroupDetailViewModel.IsBusy));
    }

    /// <summary>
    /// Builds the page skeleton: a white block holding the tab strip, followed by
    /// BottomContentView, which fills the remaining height. No tab content is built here.
    /// </summary>
    private void SetContent()
    {
        // Each factory passes its view builder to TabViewElement. History passes cache false, so
        // its content is rebuilt on every selection and stays current without its own change
        // tracking.
        DetailsTabViewItem = new Lazy<LazyTabViewItem>(() => TabViewElement("Details", GetDetailsView));
        HistoryTabViewItem = new Lazy<LazyTabViewItem>(() => TabViewElement("History", GetHistoryView, false));
        PreferencesTabViewItem = new Lazy<LazyTabViewItem>(() => TabViewElement("Preferences", GetPreferencesView));

        Content = new StackLayout
        {
            Spacing = 0,
            Children =
            {
                new StackLayout()
                {
                    BackgroundColor = Color.White,
                    Orientation = StackOrientation.Vertical,
                    Children =
                    {
                        new TabView()
                        {
                            BackgroundColor = Color.White,
                            Padding = -4,
                            IsTabTransitionEnabled = false,
                            TabStripPlacement = TabStripPlacement.Top,
                            TabItems = { DetailsTabViewItem.Value, HistoryTabViewItem.Value, PreferencesTabViewItem.Value },
                            SelectedIndex = 0
                        }.Assign(out TabStrip)
                    }
                }.Bind(VisualElement.IsVisibleProperty, nameof(ViewModel.IsReadOnly), convert: (bool x) => !x && !(ViewModel.Script?.IsArchiveGroup ?? false)),
                new ContentView().Assign(out BottomContentView).FillExpand()
            }
        };
    }

    /// <summary>
    /// Builds the History tab. A placeholder label and a list of prescription events sit in one
    /// grid cell, and HasAnyScriptHistory shows exactly one of them.
    /// </summary>
    private View GetHistoryView()
    {
        return new Grid()
        {
            Children =
            {
                new Label
                {
                    // Shown only when HasAnyScriptHistory is false; the converter inverts the
                    // flag.
                    Text = "No prescription history is associated with this medication.",
                    FontSize = 14,
                }.Left().Margin(20, 10).Bind(VisualElement.IsVisibleProperty, nameof(ScriptGroupDetailViewModel.HasAnyScriptHistory), convert: (bool x) => !x),
                
                new CollectionView
                {
                    Header = new BoxView().Height(9),
                    ItemTemplate = new DataTemplate(() =>
                    {
                        // Each item's binding context is an element of ScriptHistory. The nameof
                        // expressions only supply the property names Description and Date, which
                        // are looked up on that element.
                        return new ContentView()
                        {
                            Content = new MaterialFrame()
                            {
                                Elevation = 0,
                                Content = new Grid
                                {
                                    RowSpacing = 8,
                                    ColumnSpacing = 8,
                                    RowDefinitions = Rows.Define(Auto, Auto),
                                    ColumnDefinitions = Columns.Define(Auto, Star),
                                    Children =
                                    {
                                        new Label()
                                        {
                                            // The event description spans both columns of the
                                            // first row. The second row pairs a calendar icon
                                            // label with the date.
                                            FontSize = 14,
                                            FontFamily = "Semibold"
                                        }.Left().Top().Row(0).Column(0).ColumnSpan(2).Bind(Label.TextProperty, nameof(CustomerApi.Shared.DTO.Prescriptions.PrescriptionEvent.Description)),
                                        new Label
                                        {
                                            FontFamily = "fa6-regular",
                                            Text = "calendar",
                                            FontSize = 14,
                                            TextColor = NewColours.Slate,
                                            TranslationY = 1,
                                        }.CenterHorizontal().Row(1).Column(0).TextCenterHorizontal(),
                                        new Label
                                        {
                                            FontSize = 14,
                                            FontFamily = "Regular",
                                            TextColor = NewColours.Slate,
                                        }.Row(1).Column(1).Bind(Label.TextProperty, nameof(CustomerApi.Shared.DTO.Prescriptions.PrescriptionEvent.Date), BindingMode.OneWay, (LocalDate? x) => x?.ToString("dd MMM yyyy", null).Replace(".", "") ?? "")
                                    }
                                }
                            }.Padding(15, 10)
                        }.Paddings(19, 0, 19, 10);
                    })
                }.Bind(ItemsView.ItemsSourceProperty, nameof(ScriptGroupDetailViewModel.ScriptHistory)).FillHorizontal().Top().Margin(0, 0).Bind(VisualElement.IsVisibleProperty, nameof(ScriptGroupDetailViewModel.HasAnyScriptHistory))
            }
        };
    }

    /// <summary>
    /// Builds the Preferences tab as a scroll view of sections. Reading ViewModel.Script.IsPacked
    /// here requires Script to be non-null when the tab is first opened. The tab is cached, so the
    /// asterisk and footnote reflect IsPacked at that moment and do not update later.
    /// </summary>
    private View GetPreferencesView()
    {
        return new Grid()
        {
            Children =
            {
                new ScrollView()
                {
                    // The string paths such as "Script.Substitutable" are resolved by binding
                    // against the view model properties, and the command names are looked up the
                    // same way when tapped. The packed footnote explains the asterisk added to the
                    // low-supply title.
                    Padding = new Thickness(24, 0),
                    Content = new StackLayout().WithChildren(default,
                        Section("Order Preferences",
                            BoolPreferenceFrame(
                                new Label().Left().CenterVertical().FormattedText(
                                    new Span()
                                    {
                                        Text = "Generic brand preferred\r\n",
                                        FontFamily = "Semibold",
                                        FontSize = 14,
                                    },
                                    new Span()
                                    {
                                        Text = "I would prefer a less expensive\r\ngeneric brand of medication",
                                        FontFamily = "Regular",
                                        FontSize = 14,
                                    }),
                                "Script.Substitutable",
                                "ToggleMedicationGenericPreferenceCommand")
                        ),
                        Section("Reminder Preferences",
                            BoolPreferenceFrame(
                                "When supply is low" + (ViewModel.Script.IsPacked ? " *" : string.Empty),
                                "Script.ScriptGroup.Reminder.ForLowQuantity",
                                "ToggleReminderPreferenceCommand",
                                ScriptGroupReminderPreferenceKind.ForLowQuantity),
                            ScriptGroupUiHelpers.Divider(),
                            BoolPreferenceFrame("When repeats are low", "Script.ScriptGroup.Reminder.ForLowSupplies",
                                "ToggleReminderPreferenceCommand",
                                ScriptGroupReminderPreferenceKind.ForLowSupplies),
                            ScriptGroupUiHelpers.Divider(),
                            BoolPreferenceFrame("When scripts expire soon", "Script.ScriptGroup.Reminder.ForLowValidity",
                                "ToggleReminderPreferenceCommand",
                                ScriptGroupReminderPreferenceKind.ForLowValidity)
                        ),
                        ViewModel.Script.IsPacked ? 
                            new Label()
                                {
                                    Text = "* The low supply reminder is disabled as this medication is included in your pill organiser."
                                }
                                .Font("Regular", 12)
                                .Margin(6, 10)
                            : new StackLayout(),
                        Section("Days of supply per pack",
                            DisclosurePreferenceFrame("Days of supply per pack",
                                "Script.ScriptGroup.QuantityPerSupply", "SetDaysOfSupplyPerPackCommand")
                        )
                    )
                }
            }
        };
    }

    /// <summary>
    /// Returns a heading label and a Frame that wraps the items in a zero-spacing stack. The caller
    /// adds both to its own layout. At least one item is required: with none, Last() throws
    /// InvalidOperationException.
    /// </summary>
    private View[] Section(string text, params View[] items)
    {
        // The heading has a top margin of 10 so that consecutive sections are separated.
        var views = new View[]
        {
            new Label { Text = text, CharacterSpacing = 0.25 }.Font("Semibold", 16).Margins(0, 10, 0, 0),
        }.Concat(new View[]
        {
            new Frame()
            {
                Content = new StackLayout { Spacing = 0 }.WithChildren(default, items)
            }
        }).ToArray();

        // Gives the last item inside the frame a bottom margin of 10. This works after the frame
        // is built because the same view instance is already a child of the inner stack.
        items.Last().Margins(0, 0, 0, 10);

        return views;
    }

    /// <summary>
    /// Builds the Details tab. Row 0 is a scrolling seven-row, two-column grid of cards and
    /// notices. Row 1 is a fixed bottom bar with the order and QR controls, hidden in read-only
    /// mode.
    /// </summary>
    private View GetDetailsView()
    {
        return new Grid()
        {
            RowSpacing = 0,
            RowDefinitions = Rows.Define(Star, Auto),
            Children =
            {
                new ScrollView()
                {
                    // Rows run from top to bottom: the supply and repeats cells, then the reminder
                    // and note card, the eScript notice, the pill-organiser notice, the script
                    // notices, the prescription card and the additional prescriptions. Any of them
                    // can be hidden by its own binding.
                    Padding = new Thickness(0, 10),
                    Content = new Grid
                    {
                        RowSpacing = 0,
                        ColumnSpacing = 0,
                        RowDefinitions = Rows.Define(Auto, Auto, Auto, Auto, Auto, Auto, Auto),
                        ColumnDefinitions = Columns.Define(Star, Star),
                        Children =
                        {
                            new ScriptGroupEditableSupplyFactCell()
                                .Margins(20, 0, 4, 10)
                                .FillExpandHorizontal()
                                .WithNativeTouchEffect(async () => await ViewModel.DoSupplyTrackingUpdate(default))
                                .Bind(VisualElement.IsVisibleProperty, nameof(ScriptGroupDetailViewModel.IsReadOnly), convert: (bool x) => !x && !(ViewModel.LatestScript?.IsArchiveGroup ?? false)),

                            new ScriptGroupTotalRepeatsFactCell()
                                .Margins(4, 0, 20, 10)
                                .FillExpandHorizontal()
                                .Column(1)
                                .WithNativeTouchEffect(async () => await ViewModel.OpenNoAvailableRepeatsInfoDialog(default))
                                .Bind(VisualElement.IsVisibleProperty, nameof(ScriptGroupDetailViewModel.IsReadOnly), convert: (bool x) => !x && !(ViewModel.LatestScript?.IsArchiveGroup ?? false)),
                            
                            new MaterialFrame()
                                {
                                    Elevation = 0,
                                    Content = new StackLayout
                                    {
                                        Children =
                                        {
                                            ReminderItem().Bind(BindableObject.BindingContextProperty, nameof(ScriptGroupDetailViewModel.Script)),
                                            ScriptGroupUiHelpers.Divider().Margins(0, 10, 0, 10),
                                            MedicationNoteItem().Bind(BindableObject.BindingContextProperty, nameof(ScriptGroupDetailViewModel.Script))
                                        }
                                    }
                                }.Row(1).ColumnSpan(2)
                                .Margins(20, 0, 20, 10).Padding(15)
                                .Bind(VisualElement.IsVisibleProperty, nameof(ScriptGroupDetailViewModel.IsReadOnly),
                                    convert: (bool x) => !x && !(ViewModel.LatestScript?.IsArchiveGroup ?? false)),

                            GetNewInfoFrame("This eScript has been dispensed, but since it has repeats, you'll need to enter the new eScript token to place an order. If your pharmacy manages your repeat tokens you will need to ask them to supply or add your most recent token.")
                                .ColumnSpan(2)
                                .Row(2)
                                .Assign(out EscriptInfoFrame),
                            
                            GetNewInfoFrame("This medication is included in your pill organiser and can't be ordered separately. Please contact  your pharmacy for more information.")
                                .ColumnSpan(2)
                                .Row(3)
                                .Bind(VisualElement.IsVisibleProperty, "Script.IsPacked"),
                            
                            new StackLayout()
                            {
                                IsVisible = true,
                                Spacing = 8,
                                Children =
                                {
                                    ScriptNotice("This script is hidden from your Healthcare professional.\n\n*Change Setting*",
                                        "LatestScript.IsAslHidden", "ToggleAslScriptHiddenCommand"),
                                    ScriptNotice("This is a paper script on your My Script List. You'll need to provide the physical script to your pharmacy.",
                                        "LatestScript.IsPaperScriptOnMySl"),
                                    ScriptNotice("This is a chart-based script on your My Script List. It is shown for completeness, but cannot be ordered through braraRen.", 
                                        "LatestScript.IsChartBased")
                                }
                            }.ColumnSpan(2).Row(4).Margins(0, 0, 0, 10)
                                .Bind(VisualElement.IsVisibleProperty, nameof(ScriptGroupDetailViewModel.ShowNotices)),
                            
                            new MaterialFrame()
                                {
                                    Elevation = 0,
                                    Content = new StackLayout
                                    {
                                        Children =
                                        {
                                            new ScriptGroupCurrentPrescriptionHeaderView().Bind(BindableObject.BindingContextProperty, "."),
                                            ScriptGroupUiHelpers.Divider().Margins(0, 10, 0, 10),
                                            ScriptGroupUiHelpers.MedicationFactoid("Script status", nameof(ScriptGroupViewModel.StatusDisplay)),
                                            ScriptGroupUiHelpers.MedicationFactoid("Script type",
                                                nameof(ScriptGroupViewModel.ScriptTypeDisplay)),
                                            ScriptGroupUiHelpers.MedicationFactoid("Order information",
                                                nameof(PrescriptionWrapper.OrderInformation)),
                                            MedicationFactoidWithCmiLink("Consumer Medicines Information (CMI)",
                                                    "View the CMI leaflet for this medication")
                                                .WithNativeTouchEffect(ViewModel.OpenCmiSummaryCommand),
                                            ScriptGroupUiHelpers.MedicationFactoid("Dosage instructions",
                                                nameof(PrescriptionWrapper.DosageInstructions)),
                                            ScriptGroupUiHelpers.MedicationFactoid("Prescribed for",
                                                nameof(PrescriptionWrapper.PrescribedFor)),
                                            ScriptGroupUiHelpers.MedicationFactoid("Date prescribed",
                                                nameof(PrescriptionWrapper.PrescribedOn)),
                                            ScriptGroupUiHelpers.MedicationFactoid("Expiry date",
                                                nameof(ScriptGroupViewModel.ExpiringOnDisplay)),
                                            new HideScriptOnMySLView().Bind(VisualElement.IsVisibleProperty, nameof(ScriptGroupViewModel.IsAsl)),
                                            new Grid
                                            {
                                                ColumnDefinitions = Columns.Define(Star, Star),
                                                Children =
                                                {
                                                    ScriptGroupUiHelpers.EvolvedButton(NewColours.Red, "Archive script", "ArchiveScriptCommand")
                                                        .Column(0)
                                                        .Bind(VisualElement.IsVisibleProperty, nameof(PrescriptionWrapper.IsArchived), convert: (bool? b) => b != null && !b.Value),

                                                    ScriptGroupUiHelpers.EvolvedButton(NewColours.Red, "Delete script", "DeleteScriptCommand")
                                                        .Column(0)
                                                        .Bind(VisualElement.IsVisibleProperty, nameof(PrescriptionWrapper.IsArchived))
                                                        .Bind(VisualElement.OpacityProperty, nameof(ScriptGroupViewModel.IsAsl), convert: (bool? b) => b ?? false ? 0.5f : 1f), 

                                                    ScriptGroupUiHelpers.EvolvedButton(Styles.AppColours.Accent, "Restore script",
                                                            "RestoreMedicationCommand", "arrow-rotate-right")
                                                        .Column(1)
                                                        .Bind(VisualElement.IsVisibleProperty, nameof(PrescriptionWrapper.IsArchived)),
                                                }
                                            }.Margins(0, 10, 0, 0).Assign(out ActionButtons)
                                        }
                                    }
                                }.Row(5).ColumnSpan(2).Margins(20, 0, 20, 16).Padding(15)
                                .Bind(BindableObject.BindingContextProperty, nameof(ScriptGroupDetailViewModel.LatestScript)),
                            
                            new ScriptGroupAdditionalPrescriptionsView()
                                .Bind(BindableObject.BindingContextProperty, nameof(ScriptGroupDetailViewModel.Script))
                                .Bind(VisualElement.IsVisibleProperty, nameof(ScriptGroupViewModel.HasAdditionalPrescriptions))
                                .Margin(20, 0)
                                .Row(6)
                                .ColumnSpan(2)
                                .WithNativeTouchEffect(ViewModel.ShowAdditionalScriptsCommand)
                        }
                    }
                }.Row(0),
                new Grid
                {
                    IsVisible = true,
                    BackgroundColor = Color.White,
                    RowDefinitions = Rows.Define(Auto, Auto),
                    RowSpacing = 0,
                    Children =
                    {
                        ScriptGroupUiHelpers.Divider().Margins(0).Row(0),
                        new Grid
                        {
                            ColumnDefinitions = Columns.Define(Star, Auto),
                            ColumnSpacing = 8,
                            RowSpacing = 0,
                            Children =
                            {
                                new Button
                                {
                                    // This is the initial label only. The OrderableState
                                    // subscription replaces the text and style once the Details
                                    // tab is shown. The button is hidden when the script is
                                    // packed.
                                    Text = "Add to Order",
                                    Command = ViewModel.AddToOrderCommand
                                }.Row(0)
                                    .Bind(VisualElement.IsVisibleProperty, "Script.IsPacked",
                                        convert: (bool b) => !b)
                                    .Assign(out AddToOrderButton),

                                new Frame()
                                {
                                    Padding = new Thickness(12, 0),
                                    BorderColor = Styles.AppColours.Accent,
                                    Content = new StackLayout()
                                        {
                                            TranslationY = 2,
                                            Orientation = StackOrientation.Horizontal,
                                            Children =
                                            {
                                                new Label() { Text = "qrcode", TextColor = Styles.AppColours.Accent }.Font("fa6-solid", 18).CenterVertical(),
                                                new Label() { Text = "Show", TextColor = Styles.AppColours.Accent }.Font("Semibold", 14).CenterVertical()
                                            }
                                        }.Center(),
                                }.Height(35).Row(0).Column(1)
                                    .Bind(VisualElement.IsVisibleProperty, "Script.CanShowQRCode")
                                    .BindTapGesture(nameof(ScriptGroupDetailViewModel.ViewElectronicPrescriptionDetailsCommand))
                            }
                        }.Margins(20, 10, 20, 10).Row(1)
                    }
                }.Bind(VisualElement.IsVisibleProperty, nameof(ScriptGroupDetailViewModel.IsReadOnly), convert: (bool x) => !x).Row(1)
            }
        };
    }

    /// <summary>
    /// Builds a blue bordered notice with an icon and a semibold message, used for the eScript and
    /// pill-organiser notices. Callers place it in the grid and bind its visibility.
    /// </summary>
    private Frame GetNewInfoFrame(string message)
    {
        return new Frame()
        {
            BorderColor = NewColours.MySLBlu,
            BackgroundColor = NewColours.SkyBlue,
            HasShadow = false,
            Content = new Grid
            {
                ColumnDefinitions = Columns.Define(Auto, Star),
                RowDefinitions = Rows.Define(Auto),
                ColumnSpacing = 8,
                Children =
                {
                    new Label
                    {
                        // The escaped character is drawn with the fa6-solid icon font.
                        TextColor = NewColours.MySLBluBackground,
                        FontFamily = "fa6-solid",
                        FontSize = 16,
                        TranslationY = 3,
                        Text = "\uf06a"
                    },
                    new Label
                    {
                        TextColor = Styles.AppColours.Primary,
                        FontSize = 14,
                        Text = message
                    }.Font("Semibold").Column(1)
                }
            }
        }.Margins(20, 0, 20, 16).Padding(15);
    }

    /// <summary>
    /// Builds a CMI row styled like a factoid with an underlined link and an icon. The tap command
    /// is attached by the caller. The row is hidden whenever CmiKey is null on the current binding
    /// context, which is LatestScript in the prescription card.
    /// </summary>
    private View MedicationFactoidWithCmiLink(string title, string displayText)
    {
        return new StackLayout
        {
            Spacing = 2,
            Children =
            {
                new Label { Text = title, TextColor = NewColours.Slate, FontSize = 14 },
                new Grid
                {
                    ColumnDefinitions = Columns.Define(Star, Auto),
                    ColumnSpacing = 6,
                    Children =
                    {
                        new Label
                        {
                            FontSize = 16,
                            Text = displayText,
                            TextDecorations = TextDecorations.Underline
                        }.Column(0),
                        new Label
                        {
                            VerticalOptions = LayoutOptions.Center,
                            Text = "arrow-up-right-from-square",
                            Padding = 6,
                        }.Column(1).Font("fa6-solid", 16)
                    }
                },
                ScriptGroupUiHelpers.Divider()
            }
        }.Margins(0, 0, 0, 10).Bind(VisualElement.IsVisibleProperty, nameof(PrescriptionWrapper.CmiKey), convert: (object x) => x != null);
    }

    /// <summary>
    /// Builds a blue notice whose text is converted from markdown-style markup at font size 12, so
    /// "*Change Setting*" is formatted rather than shown with its asterisks. Visibility follows
    /// bindVisible. A tap command is attached only when bindCommand is given, so the notices
    /// without one are not tappable.
    /// </summary>
    private Frame ScriptNotice(string text, string bindVisible, string bindCommand = null)
    {
        var outputFrame = new Frame
        {
            CornerRadius = 4f,
            BorderColor = NewColours.MySLBlu,
            Margin = new Thickness(20, 0),
            Padding = new Thickness(16, 8),
            BackgroundColor = NewColours.SkyBlue,
            Content = new Grid
            {
                ColumnDefinitions = Columns.Define(Auto, Star),
                ColumnSpacing = 12,
                Children =
                {
                    new Label
                    {
                        TextColor = Color.FromHex("0077C0"),
                        Text = "info-circle",
                        TranslationY = 2,
                    }.Font("fa6-solid", 18),
                    new Label
                    {
                        TextColor = Color.FromHex("0077C0"),
                        FormattedText = text.ToFormattedStringFromMarkdownString(12)
                    }.Left().TextLeft().Column(1)
                }
            }
        }.Bind(VisualElement.IsVisibleProperty, bindVisible);

        // Without this check, a null path would still create a tap gesture bound to nothing.
        if (bindCommand != null) outputFrame.BindTapGesture(bindCommand);

        return outputFrame;
    }

    /// <summary>
    /// Builds the note row: a caption, an "Update" label that runs UpdateMedicationNoteCommand, and
    /// the note text. It is bound to Script by the caller.
    /// </summary>
    private Grid MedicationNoteItem()
    {
        return new Grid
        {
            RowDefinitions = Rows.Define(Auto, Auto),
            ColumnDefinitions = Columns.Define(Star, Auto),
            Children =
            {
                new Label
                    {
                        // The note text is drawn at half opacity when MedicationNoteIsSet is false
                        // or null, and at full opacity only when it is true.
                        Text = "Script note",
                        FontFamily = "Regular",
                        TextColor = NewColours.Slate,
                        FontSize = 14
                    }.CenterVertical()
                    .Row(0)
                    .Column(0),
                new Label
                    {
                        BackgroundColor = Color.Transparent,
                        Text = "Update",
                        FontSize = 14,
                        TextDecorations = TextDecorations.Underline,
                        TextColor = Styles.AppColours.Accent
                    }.Font("Bold")
                    .WithNativeTouchEffect(ViewModel.UpdateMedicationNoteCommand)
                    .Column(1)
                    .Row(0),
                new Label { FontFamily = "Regular", FontSize = 16 }.Row(1).ColumnSpan(2).Bind(Label.TextProperty, nameof(ScriptGroupViewModel.Note))
                    .Bind(VisualElement.OpacityProperty, nameof(ScriptGroupViewModel.MedicationNoteIsSet), convert: (bool? b) => b.HasValue && b.Value ? 1f : 0.5f)
            }
        };
    }
    
    /// <summary>
    /// Builds the reminder row. Its "Update" action switches to the Preferences tab, where the
    /// reminder toggles live, instead of running a command.
    /// </summary>
    private Grid ReminderItem()
    {
        return new Grid
        {
            RowDefinitions = Rows.Define(Auto, Auto),
            ColumnDefinitions = Columns.Define(Star, Auto),
            Children =
            {
                new Label
                    {
                        Text = "Reminder",
                        FontFamily = "Regular",
                        TextColor = NewColours.Slate,
                        FontSize = 14
                    }.CenterVertical()
                    .Row(0)
                    .Column(0),
                new Label
                    {
                        BackgroundColor = Color.Transparent,
                        Text = "Update",
                        FontSize = 14,
                        TextDecorations = TextDecorations.Underline,
                        TextColor = Styles.AppColours.Accent
                    }.Font("Bold")
                    .WithNativeTouchEffect(async () => {
                        // Yielding lets the touch callback return first. The tab switch then runs
                        // as a later continuation, and the tab subscription swaps the content to
                        // Preferences.
                        await Task.Yield();
                        // Index 2 matches the Preferences item, which is third in TabItems.
                        // Reordering the tabs would require changing this number.
                        TabStrip.SelectedIndex = 2;
                    })
                    .Column(1)
                    .Row(0),
                new Label
                {
                    FontFamily = "Regular",
                    FontSize = 16,
                    Text = "There is no reminder set"
                }.Row(1).ColumnSpan(2).Bind(Label.TextProperty, nameof(ScriptGroupViewModel.ReminderDescription))
                    .Bind(VisualElement.OpacityProperty, nameof(ScriptGroupViewModel.ReminderIsSet), convert: (bool? b) => b.HasValue && b.Value ? 1f : 0.5f)
            }
        };
    }

    /// <summary>
    /// Wraps a view builder in a tab item. With cache true, GetContent returns the Lazy value, so
    /// the builder runs on first selection and later calls return that same view. With cache false,
    /// GetContent is the builder itself and creates a new view on each call.
    /// </summary>
    private LazyTabViewItem TabViewElement(string title, Func<View> viewBuilder, bool cache = true)
    {
        var cachedView = new Lazy<View>(viewBuilder);
        return new LazyTabViewItem
        {
            GetContent = cache ? () => cachedView.Value : viewBuilder,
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
    /// Convenience overload that turns the title into a semibold label and delegates to the View
    /// overload.
    /// </summary>
    public View BoolPreferenceFrame(string title, string bindPath, string toggleCommandPath,
        object toggleCommandArgument = null)
    {
        var leftContent = new Label { Text = title }
            .Font("Semibold", 14)
            .Left()
            .CenterVertical()
            .TextCenterVertical();

        return BoolPreferenceFrame(leftContent, bindPath, toggleCommandPath, toggleCommandArgument);
    }

    /// <summary>
    /// Builds a preference row with a switch. The switch is input-transparent and displays only the
    /// bound value. A transparent BoxView laid over it in the same grid cell catches taps and runs
    /// the command, so the switch changes only when the bound value changes.
    /// </summary>
    public View BoolPreferenceFrame(View leftContent, string bindPath, string toggleCommandPath,
        object toggleCommandArgument = null)
    {
        var rightContent = new Grid
        {
            Children =
            {
                new Switch()
                {
                    // Bind(bindPath) targets the switch's default bindable property, IsToggled.
                    InputTransparent = true
                }.Center().Bind(bindPath),
                new BoxView()
                {
                    BackgroundColor = Color.Transparent,
                    InputTransparent = false
                }.BindTapGesture(toggleCommandPath, parameterPath: toggleCommandArgument != null ? "." : null,
                    parameterSource: toggleCommandArgument)
            }
        };
        return PreferenceFrame(leftContent, rightContent);
    }

    /// <summary>
    /// Builds a row that shows the bound value and a chevron on the right, with a transparent tap
    /// target laid over both to run the command. The Days of supply row uses it to open its editor.
    /// </summary>
    public View DisclosurePreferenceFrame(string text, string bindPath, string toggleCommandPath,
        object toggleCommandArgument = null)
    {
        var leftContent = new Label { Text = text }
            .Font("Semibold", 14)
            .Left()
            .CenterVertical()
            .TextCenterVertical();

        var rightContent = new Grid
        {
            Children =
            {
                new Label()
                {
                    // Moves the value left by 20 units so that it does not overlap the chevron,
                    // which is right-aligned in the same cell.
                    TranslationX = -20,
                    FontSize = 16,
                    TextColor = NewColours.Slate
                }.Bind(bindPath, convert: (object x) => x?.ToString()).CenterVertical().TextCenterVertical().Right(),
                new Label()
                {
                    Text = "chevron-right",
                    TextColor = Color.Gray,
                }.Font("fa6-regular").CenterVertical().TextCenterVertical().Right(),
                new BoxView()
                {
                    BackgroundColor = Color.Transparent,
                    InputTransparent = false
                }.BindTapGesture(toggleCommandPath, parameterPath: toggleCommandArgument != null ? "." : null,
                    parameterSource: toggleCommandArgument)
            }
        };
        // A null bound value gives null text, so nothing is shown beside the chevron.
        return PreferenceFrame(leftContent, rightContent);
    }

    /// <summary>
    /// Lays the two parts out horizontally. The left part expands and has a 10-unit gap on its
    /// right, and the right part is centred vertically and aligned right. The row has horizontal
    /// padding of 20 and top padding of 10.
    /// </summary>
    public View PreferenceFrame(View leftContent, View rightContent)
    {
        return new ContentView()
        {
            Content = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    leftContent.FillExpandHorizontal().FillExpandVertical().Margins(0, 0, 10, 0),
                    rightContent.CenterVertical().Right(),
                }
            }
        }.Padding(new Thickness(20, 10, 20, 0));
    }
}
