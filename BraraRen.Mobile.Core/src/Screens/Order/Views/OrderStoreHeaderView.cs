/*
 * Builds a header for any IHaveStore view model that shows the selected store's name, today's
 * trading hours and a Change button. SetContent builds the grid and assigns the label and
 * info-view fields. SetBindings then subscribes to Store and updates those labels through
 * TransitionChangedLabels, hiding the hours row when there is no store. ChangeButton is public and
 * has no handler here, so the owner of this view wires up its taps.
 */
using System;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Screens.StoreLookup.Extensions;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using ReactiveUI.XamForms;
using Sentry;
using System.Reactive.Linq;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Order.Views
{
    public class OrderStoreHeaderView : ReactiveContentView<IHaveStore>
    {
        public Button ChangeButton;
        private Label StoreNameLabel;
        private View StoreInfoView;
        private Label StoreHoursLabel;

        public OrderStoreHeaderView()
        {
            BackgroundColor = Color.White;
            SetContent();
            SetBindings();
        }
        void SetBindings()
        {
            // There is no Skip here, so the current Store is applied right away as well as on
            // later changes. When Store is null, the name shows "(Please select a store)", the
            // hours label gets an empty string and the info row is hidden.
            this.WhenAnyValue(x => x.ViewModel.Store)
                .Subscribe(a =>
                {
                    new[] { (StoreNameLabel, a?.Display ?? "(Please select a store)") }.TransitionChangedLabels();
                    StoreInfoView.IsVisible = a != null;
                    new[] { (StoreHoursLabel, a?.GetTodayTradingHoursDisplay() ?? "") }.TransitionChangedLabels();
                });
        }

        void SetContent()
        {
            // The name sits in the Star column with MiddleTruncation, so long store names lose
            // characters from the middle instead of pushing the Change button out. The button
            // spans both rows in the last column, and the hours row spans the first two columns.
            Content = new Grid
            {
                RowDefinitions = Rows.Define(Auto, Auto),
                ColumnDefinitions = Columns.Define(Auto, Star, Auto),
                RowSpacing = 0,
                Children =
                {
                    new Label{Text="home", FontFamily="fa6-solid", TranslationY=0}
                        .FontSize(15)
                        .Margins(right: 4)
                        .CenterVertical()
                        .Column(0),
                    new Label{Text="",LineBreakMode=LineBreakMode.MiddleTruncation}
                        .FontSize(16)
                        .Column(1)
                        .Assign(out StoreNameLabel)
                        .CenterVertical(),
                    new Button{Text="Change", FontSize= 12}.SetStyle(SelrefenButtonStyle.Secondary).Height(30)
                        .CenterVertical().Column(2)
                        .Padding(15, 0)
                        .Center()
                        .RowSpan(2)
                        .Assign(out ChangeButton),
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 8,
                        Children =
                        {
                            new Label { Text = "\uE345", FontSize = 18, FontFamily = "fa6-regular", TextColor = Styles.Instance.AppColours.Accent }.CenterVertical(),
                            new Label { FontSize = 14 , FontFamily = "Regular", TextColor = Styles.Instance.AppColours.TextColour}.CenterVertical().Assign(out StoreHoursLabel)
                        }
                    }
                    .ColumnSpan(2)
                    .Top()
                    .Row(1)
                    .Assign(out StoreInfoView),
                }
            }.CenterVertical().Padding(20, 10);
        }
    }
}
