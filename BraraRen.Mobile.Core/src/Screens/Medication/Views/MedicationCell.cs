/*
 * Renders one medication as a rounded card. The card shows the brand name, a repeats line, a
 * status badge and a row of status icons, and its bottom-right cell holds either an add-to-order
 * button or an "Order Pending" indicator. Static text and some visibility come from bindings to
 * the view model. The badge, repeats and order state are pushed in by WhenAnyValue subscriptions
 * set up in the constructor. Those subscriptions write to the control fields captured with Assign,
 * so the fields must exist before any subscription fires, which the constructor's order ensures.
 * ColourForStyle turns a badge style into a palette colour for both the badge and the repeats
 * line.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Screens.Medication.Models;
using BraraRen.Mobile.Core.Style;
using BraraRen.DTO.Markers;
using BraraRen.DTO.Medication;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using ReactiveUI;
using ReactiveUI.XamForms;
using Button = Xamarin.Forms.Button;
using Label = Xamarin.Forms.Label;
using BraraRen.Mobile.Core.Services.Order;
using Sharpnado.Shadows;
using Frame = Sharpnado.MaterialFrame.MaterialFrame;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Medication.Views
{
  public class MedicationCell : ReactiveContentView<MedicationViewModel>
  {
    #region Components

    private HighlightView Badge;
    private Label RepeatsLabel;
    private Label RemindersDisclosureLabel;
    /// <summary>
    /// This field is public so callers can configure the button directly or through WithButton. It
    /// is assigned while the constructor builds the layout.
    /// </summary>
    public MedicationCellAddButton OrderButton;
    private MedicationAlreadyInOrderButton AlreadyInOrderButton;
    private ActivityIndicator LoadingIndicator;

    #endregion

    protected IAppColourSet AppColours => Styles.Instance.AppColours;

    /// <summary>
    /// Runs the action once, synchronously, against the already-built OrderButton and returns this
    /// cell, so configuration can be chained onto construction. buttonAction must not be null.
    /// </summary>
    public MedicationCell WithButton(Action<MedicationCellAddButton> buttonAction)
    {
      buttonAction.Invoke(OrderButton);
      return this;
    }

    public MedicationCell()
    {
      // The grid has three auto-height rows and columns sized Auto, Star and 0.55 Star. The name
      // and repeats text span the first two columns, and the icon label sits in the third. In row
      // 2 the badge sits on the left, while the loading indicator and both order buttons overlap
      // on the right in columns 1–2, so only their visibility decides which one shows.
      Content = new Frame()
                {
                  Padding = new Thickness(15, 10),
                  
                  CornerRadius = 6,
                  Content =
                    new Grid()
                    {
                      RowSpacing = 5,
                      RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Auto, GridLength.Auto),
                      ColumnDefinitions = Columns.Define(GridLength.Auto, GridLength.Star,
                        new GridLength(.55, GridUnitType.Star)),

                      Children =
                      {
                        new Label{
                                   // The label is built from three spans. The first is an icon
                                   // glyph only when the item has an electronic prescription, and
                                   // empty otherwise. The second switches between two glyphs and
                                   // between primary and grey according to HasAnyActiveReminders.
                                   // The third is a chevron that is blanked when the binding
                                   // context itself is an AddMedsToMyOrderMedicationViewModel.
                                   FontSize = 13, 
                                   FontFamily = "fa6-solid",
                                   TranslationX = 2
                                 }
                         .FormattedText(
                                        new Span {FontSize = 13, FontFamily = "fa6-regular"}
                                                  .Bind(Span.TextProperty, nameof(MedicationViewModel.HasElectronicPrescription),
                                                        convert: (bool eScript) => eScript ? "\uF029\uFE01\uFE01  " : ""), 
                                        new Span {FontSize = 13, Text = "🔔\uFE01  ", FontFamily = "fa6-solid"}
                                                  .Bind(Span.TextProperty, nameof(MedicationViewModel.HasAnyActiveReminders),
                                                        convert: (bool reminders) => reminders ? "🔔\uFE01  " 
                                                                                               : "\uF1F6\uFE01  ")
                                                  .Bind(Span.TextColorProperty, nameof(MedicationViewModel.HasAnyActiveReminders),
                                                        convert: (bool reminders) => reminders ? AppColours.Primary 
                                                                                               : AppColours.GreyWeb),
                                        new Span {FontSize = 12, Text = "chevron-right", TextColor = AppColours.GreyWeb, FontFamily = "fa6-thin"}
                                          .Bind(Span.TextProperty, ".",
                                                convert: (object x) => x is AddMedsToMyOrderMedicationViewModel ? "" : "chevron-right")
                                      )
                         .Right()
                         .TextRight()
                         .Row(0).Column(2)
                         .Assign(out RemindersDisclosureLabel),
                        new Label
                        {
                          FontSize = 14,
                          FontFamily = "Semibold"
                        }.Bind(nameof(MedicationViewModel.Medication) + "." + nameof(MedicationViewModel.Medication.BrandName))
                         .Top().Row(0).Column(0, 2),
                        new Label
                        {
                          FontSize = 13
                        }.Left().Top().Row(1).Column(0, 2).Assign(out RepeatsLabel),
                        new HighlightView
                        {
                          Text = "100 days supply", FontFamily = "Semibold",
                          Colour = Styles.Instance.AppColours.SELREFENRed,
                          CornerRadius = 15,
                          FontSize = 13
                        }.Left().Bottom().Padding(10, 2).Margins(0, 6, 0, 6).Row(2).Column(0, 2).Assign(out Badge)
                         .Bind(VisualElement.IsVisibleProperty, nameof(MedicationViewModel.Disabled), converter: new InvertedBoolConverter()),
                        new ActivityIndicator
                        {
                          IsRunning = true,
                          IsVisible = false
                        }.Right().Margins(0, 0, 20, 0).Row(2).Column(1, 2).Assign(out LoadingIndicator),

                        new MedicationCellAddButton { }
                          .Right().Row(2).Column(1, 2)
                          .Assign(out OrderButton),
                        new MedicationAlreadyInOrderButton
                        {
                          IsVisible = false
                        } .Right().Row(2).Column(1, 2)
                          .Assign(out AlreadyInOrderButton)
                      }
                    }
                };

      // This is outer spacing around the card, separate from the frame's inner padding of 15, 10.
      this.Padding(24, 6);

      // The badge fades out over 250 ms when the view model has no badge. Its visibility is also
      // bound to !Disabled, so a disabled item hides it regardless of this opacity.
      this.WhenAnyValue(x => x.ViewModel.Badge)
          .Subscribe(badge =>
                     {
                       Badge.FadeTo(badge is null ? 0 : 1, 250);
                       // When the badge is cleared, the old text and colour stay in place, and
                       // only the fade hides them.
                       if (badge is null)
                         return;
                       Badge.Text = badge.Text;
                       Badge.Colour = ColourForStyle(badge.Style);
                       // This replaces the 10, 2 padding set at construction, so a shown badge
                       // ends up with 12, 4.
                       Badge.Padding = new Thickness(12, 4);
                     });
      
      // Each change rebuilds all three spans, an icon, two spaces and the indicator text, rather
      // than editing them. The whole line takes the colour for the indicator's style.
      this.WhenAnyValue(x => x.ViewModel.RepeatsIndicator)
          .Subscribe(rpts =>
                     {
                       RepeatsLabel.FormattedText(
                                                  new Span {Text = "\uF021", FontFamily = "fa6-regular", FontSize = 12},
                                                  new Span {Text = "  "},
                                                  new Span {Text = rpts.Text});
                       
                       RepeatsLabel.TextColor = ColourForStyle(rpts.Style);
                     });

      // OrderState is only the trigger here. Visibility is computed from the current ViewModel
      // fields, not from the emitted value. The callback is marshalled to the
      // SynchronizationContext captured when the cell is constructed, and it is skipped while no
      // view model is attached.
      this.WhenAnyValue(x => x.ViewModel.OrderState)
          .WhereNotNull()
          .ObserveOn(SynchronizationContext.Current)
          .Where(_ => ViewModel is not null)
          .Subscribe(x =>
                     {
                       var sourceIdentifier = (ViewModel as IProcurable)?.SourceIdentifier;
                       // Both buttons stay hidden for a disabled item. Example: not disabled,
                       // state other than Available and RepeatsRemaining 2 shows only "Order
                       // Pending". The same item with RepeatsRemaining 0 shows neither button.
                       OrderButton.IsVisible = !ViewModel.Disabled && ViewModel.Medication.ProcurableState == ProcurableState.Available;
                       AlreadyInOrderButton.IsVisible = !ViewModel.Disabled && ViewModel.Medication.ProcurableState != ProcurableState.Available && ViewModel.Medication.RepeatsRemaining > 0;
                     });
      
      // This is a separate stream with no ObserveOn, so SetState runs on whichever thread raises
      // the OrderState change.
      this.WhenAnyValue(x => x.ViewModel.OrderState)
          .WhereNotNull()
          .Subscribe(x => OrderButton.SetState(x));
    }

    /// <summary>
    /// The five known styles map to palette colours. Any other enum value throws
    /// ArgumentOutOfRangeException, which would surface inside the badge or repeats subscription.
    /// </summary>
    private Color ColourForStyle(MedicationBadgeStyle style)
      => style switch
         {
           MedicationBadgeStyle.Positive    => AppColours.SELREFENGrass,
           MedicationBadgeStyle.Warning     => AppColours.SELREFENSun,
           MedicationBadgeStyle.Negative    => AppColours.SELREFENRed,
           MedicationBadgeStyle.Information => AppColours.Primary,
           MedicationBadgeStyle.Disabled    => AppColours.GreyWeb,
           
           _                                 => throw new ArgumentOutOfRangeException()
         };
  }
}
