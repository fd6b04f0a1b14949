/*
 * Builds a booking card on the dashboard action card's grid and fills it from either a customer
 * booking DTO or a dashboard booking summary element. Construction lays out every label once;
 * later binding only rewrites their text and visibility. Both fill paths ask BookingsExtensions
 * whether the booking can still be managed or must be changed through the store. They use the
 * answers to show either the Manage badge or the contact-store message. Taps go to an optional
 * override command or else to the base card.
 */
using System;
using System.Reactive;
using CustomerApi.Shared.DTO;
using DynamicData;
using Humanizer;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Screens.Dashboard;
using BraraRen.Mobile.Core.Screens.More.Bookings.Extensions;
using BraraRen.Mobile.Core.Style;

using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.More.Bookings.Views
{
    public class BookingSummaryCard : DashboardActionCardView
    {
        /// <summary>
        /// SetContent fills each label field through Assign(out ...), so all are set once a
        /// constructor has finished, and the binding code writes to them directly.
        /// </summary>
        public Label TitleLabel;
        public Label DateLabel;
        public Label TimeLabel;
        public Label PatientNameLabel;
        public Label StoreNameLabel;
        public Label ContactStoreToUpdateLabel;
        public Button DisclosureButton;

        /// <summary>
        /// Serves as the status badge for non-scheduled bookings and as the Manage badge for
        /// scheduled ones.
        /// </summary>
        public HighlightView? StatusView;
        public virtual bool TapEnabled { get; }
        /// <summary>
        /// When set, a tap on a card bound to a CustomerBookingDTO runs this command with that
        /// booking instead of the base tap handling.
        /// </summary>
        public ReactiveCommand<CustomerBookingDTO, Unit>? OverrideTappedCommand { get; set; }

        public BookingSummaryCard(bool tapEnabled)
        {
            // Must be assigned before SetContent, because SetContent reads TapEnabled to decide
            // whether to attach the touch effect.
            TapEnabled = tapEnabled;
            SetContent();
        }

        public BookingSummaryCard()
        {
            TapEnabled = true;
            SetContent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is CustomerBookingDTO booking)
            {
                TitleLabel.Text = booking.BookingAppointmentName;
                // A null appointment time leaves the label text null. The time text is lowercased,
                // so a "PM" designator shows as "pm".
                DateLabel.Text = booking.BookingAppointmentAt?.ToLocalTime().ToString("dddd, dd MMMM yyyy");
                TimeLabel.Text = booking.BookingAppointmentAt?.ToLocalTime().ToString("h:mmtt").ToLower();
                PatientNameLabel.Text = booking.BookingFor;
                // Replace removes the fixed prefix wherever it occurs, leaving the rest of the
                // store name.
                StoreNameLabel.Text = booking.StoreName.Replace("Sample Pharmacy ", "");

                var contactStoreToUpdate = BookingsExtensions.MustContactPharmacyToChangeBooking(booking.Status, booking.BookingAppointmentAt);
                var canManageBooking = BookingsExtensions.CanManageBooking(booking.Status, booking.BookingAppointmentAt);

                // For a scheduled booking there are three outcomes. Later today shows the contact
                // message and hides Manage. A later day shows Manage only. A past time hides both.
                ContactStoreToUpdateLabel.IsVisible = contactStoreToUpdate;
                DisclosureButton.IsVisible = false;

                // Non-scheduled bookings show their humanized status, e.g. "cancelled" becomes
                // "Cancelled" in grey. Statuses other than cancelled or completed fall back to the
                // primary colour.
                if (booking.Status != "scheduled")
                {
                    StatusView.IsVisible = true;
                    StatusView.Colour = booking.Status switch
                    {
                        "cancelled" => Styles.Instance.AppColours.GreyWeb,
                        "completed" => Styles.Instance.AppColours.SELREFENGrass,
                        _ => Styles.Instance.AppColours.Primary,
                    };
                    StatusView.Text = booking.Status.Humanize();
                }
                else
                {
                    // The Manage look is set explicitly on every bind instead of relying on the
                    // values given in SetContent.
                    StatusView.BackgroundColor = Xamarin.Forms.Color.White;
                    StatusView.Label.TextColor = Styles.Instance.AppColours.Accent;
                    StatusView.BorderColor = Styles.Instance.AppColours.Accent;
                    StatusView.Text = "Manage";
                    StatusView.IsVisible = (canManageBooking && !contactStoreToUpdate);
                }
            }
        }

        public override void SetData(CustomerApi.Shared.Dashboard.DashboardElement summary)
        {
            // Assigning BindingContext runs OnBindingContextChanged first. A dashboard element is
            // not a CustomerBookingDTO, so that override leaves the labels alone and this method
            // fills them.
            BindingContext = summary;

            if (BindingContext is CustomerApi.Shared.Dashboard.BookingSummaryElement booking)
            {
                TitleLabel.Text = booking.ElementTitle;
                DateLabel.Text = booking.BookingAt.ToLocalTime().ToString("dddd, dd MMMM yyyy");
                TimeLabel.Text = booking.BookingAt.ToLocalTime().ToString("h:mmtt").ToLower();
                PatientNameLabel.Text = booking.BookingFor;
                StoreNameLabel.Text = booking.StoreName.Replace("Sample Pharmacy ", "");

                // Dashboard summaries carry no status string, so they are checked as scheduled.
                // StatusView keeps the Manage styling it was created with.
                var contactStoreToUpdate = BookingsExtensions.MustContactPharmacyToChangeBooking("scheduled", booking.BookingAt);
                var canManageBooking = BookingsExtensions.CanManageBooking("scheduled", booking.BookingAt);

                ContactStoreToUpdateLabel.IsVisible = contactStoreToUpdate;
                StatusView.IsVisible = (canManageBooking && !contactStoreToUpdate);

                DisclosureButton.IsVisible = false;
            }
        }

        private void SetContent()
        {
            // Reads the grid spacing before zeroing it, then reuses it as extra width for the icon
            // column and as right margins, so spacing is applied per cell instead of by the grid.
            // With a spacing of 8, the icon column is 24 wide.
            var originalSpacing = Content.ColumnSpacing;

            Content.ColumnSpacing = 0;
            Content.Margin(12, 12);
            Content.Padding = 0;
            Content.RowSpacing = 6;

            // The rows hold, in order, the title, date, time, patient, store and the contact-store
            // message.
            Content.RowDefinitions = Rows.Define(
                Auto,
                Auto,
                Auto,
                Auto,
                Auto,
                Auto
            );

            Content.ColumnDefinitions = Columns.Define(
                16 + originalSpacing,
                Star,
                Auto
            );

            // The status badge spans rows 3 to 4 across the text columns and is aligned bottom
            // right, so it sits beside the patient and store lines. The chevron button is input
            // transparent so touches reach the card, and both fill paths hide it.
            Content.Children.AddRange(new View[]
            {
                new Label
                {
                    // Placeholder text only; binding replaces it.
                    Text = "service name service name service name service name ",
                    FontFamily = "Semibold",
                    FontSize = 14
                }.Assign(out TitleLabel).Row(0).Column(0).ColumnSpan(3).Margins(0, 0, originalSpacing, 0),

                 IconLabel("\uF073", Styles.Instance.AppColours.Primary).CenterVertical().TextCenterHorizontal().Row(1).Column(0).Margins(0, 0, originalSpacing, 0),
                TextLabel("date").Assign(out DateLabel).Row(1).Column(1).Margins(0, 0, originalSpacing, 0),

                IconLabel("clock", Styles.Instance.AppColours.Primary).Row(2).Column(0).Margins(0, 0, originalSpacing, 0),
                TextLabel("time").Row(2).Column(1).Assign(out TimeLabel),

                IconLabel("user", Styles.Instance.AppColours.Primary).Row(3).Column(0).Margins(0, 0, originalSpacing, 0),
                TextLabel("patient name").Row(3).Column(1).Margins(0, 0, originalSpacing, 0).Assign(out PatientNameLabel),

                SolidIconLabel("store", Styles.Instance.AppColours.Primary).Row(4).Column(0).Margins(0, 0, originalSpacing, 0),
                TextLabel("store", Styles.Instance.AppColours.Primary).Row(4).Column(1).Margins(0, 0, originalSpacing, 0).Assign(out StoreNameLabel),

                new HighlightView
                {
                    Text = "Manage",
                    BorderColor = Styles.Instance.AppColours.Accent,
                    Colour = Styles.Instance.AppColours.Accent,
                    FontSize = 14,
                    BackgroundColor = Xamarin.Forms.Color.White,
                    Label = { TextColor = Styles.Instance.AppColours.Accent }
                }.Bottom().Right().Assign(out StatusView).Row(3).RowSpan(2).Column(1).ColumnSpan(2),

                new Button
                {
                    InputTransparent = true,
                    Text = "chevron-right",
                    Padding = 0,
                    FontFamily = "fa6-regular",
                    FontSize = 14,
                    BackgroundColor = Xamarin.Forms.Color.Transparent,
                    TextColor = Styles.Instance.AppColours.GreyWeb,
                    TranslationX = 12,
                    TranslationY = -6
                }.Right().Top().Size(40, 30).Assign(out DisclosureButton).Row(0).RowSpan(2).Column(1).ColumnSpan(2),

                new Label
                {
                    Text = "To change or cancel this booking, please contact the store",
                    FontSize = 14,
                    TextColor = Styles.Instance.AppColours.SELREFENRed
                }.Row(5).Column(0).ColumnSpan(3).Assign(out ContactStoreToUpdateLabel),
            });

            // Cards built with tapEnabled false skip attaching the touch effect that is bound to
            // TappedCommand.
            if (TapEnabled)
            {
                this.WithNativeTouchEffect(TappedCommand);
            }
        }

        /// <summary>
        /// The two icon helpers differ only in font family, and a null colour falls back to
        /// GreyWeb.
        /// </summary>
        static Label IconLabel(string icon, Color? maybeOverrideColour = null) => new Label
        {
            Text = icon,
            FontFamily = "fa6-regular",
            FontSize = 12,
            TextColor = maybeOverrideColour ?? Styles.Instance.AppColours.GreyWeb
        }.CenterVertical().TextCenterHorizontal();

        static Label SolidIconLabel(string icon, Color? maybeOverrideColour = null) => new Label
        {
            Text = icon,
            FontFamily = "fa6-solid",
            FontSize = 12,
            TextColor = maybeOverrideColour ?? Styles.Instance.AppColours.GreyWeb
        }.CenterVertical().TextCenterHorizontal();

        /// <summary>
        /// Text rows use size 13, aligned left, with the same GreyWeb fallback.
        /// </summary>
        static Label TextLabel(string text, Color? maybeOverrideColour = null) => new Label
        {
            Text = text,
            FontSize = 13,
            TextColor = maybeOverrideColour ?? Styles.Instance.AppColours.GreyWeb
        }.CenterVertical().TextLeft().Left();

        protected override void Tapped()
        {
            // The override applies only to DTO-bound cards. Cards filled through SetData always
            // fall through to the base handling.
            if (OverrideTappedCommand is not null && BindingContext is CustomerBookingDTO booking)
            {
                // Subscribe is needed because the observable returned by a ReactiveCommand's
                // Execute does not run the command until something subscribes.
                OverrideTappedCommand.Execute(booking).Subscribe();
            }
            else
            {
                base.Tapped();
            }
        }
    }
}
