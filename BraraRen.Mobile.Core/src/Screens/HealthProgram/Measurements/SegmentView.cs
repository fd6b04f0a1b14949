/*
 * Draws one tab of a segmented control for a measurement kind. Two buttons with the same Title sit
 * in a single grid cell: a grey transparent one underneath and a white shadowed one on top. The
 * top button starts at opacity 0, and SetupBindings fades it in or out as the bound item's
 * IsSelected changes. ViewModel is refreshed from BindingContext, which drives those
 * subscriptions.
 */
using System;
using System.Reactive.Linq;
using BraraRen.Mobile.Core.Controls.Card;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Xamarin.Essentials;
using BraraRen.Mobile.Core.Style;
using BraraRen.Mobile.Core.Extensions;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using static BraraRen.Mobile.Core.Style.Styles;
using BraraRen.DTO.HealthProgram.Measurement;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.Measurements
{
    public class SegmentView : ReactiveContentView<MeasurementsViewModel>
    {
        /// <summary>
        /// Set through Assign while Content is built. SetupBindings runs after that, so the fade
        /// subscriptions see non-null views.
        /// </summary>
        View SelectedView;
        View UnselectedView;

        public SegmentView()
        {
            // InputTransparent stops the grid and its buttons from taking taps themselves.
            Content = new Grid
            {
                InputTransparent = true,
                Children =
                {
                    new Button
                    {
                        Padding = new Thickness(30, 0),
                        BackgroundColor = Color.Transparent,
                        TextColor = Styles.Instance.AppColours.GreyWeb,
                    }
                    .Font(family: "Semibold", size: 14)
                    .Height(30)
                    .Bind(Button.TextProperty, nameof(MeasurementsViewModel.Title))
                    .Assign(out UnselectedView),

                    new ShadowView<Button>(6)
                    {
                        Opacity = 0,
                        Content = new Button
                        {
                            Padding = new Thickness(30, 0),
                            BackgroundColor = Color.White,
                            TextColor = Styles.Instance.AppColours.Primary,
                        }
                        .Font(family: "Semibold", size: 14)
                        .Height(30)
                        .Bind(Button.TextProperty, nameof(MeasurementsViewModel.Title))
                    }
                    .Assign(out SelectedView)
                }
            };

            SetupBindings();
        }

        /// <summary>
        /// There are two filtered subscriptions on the same value: false fades the selected look
        /// out and true fades it in. Each emission starts a fade, including the first value when a
        /// view model arrives.
        /// </summary>
        void SetupBindings()
        {
            this.WhenAnyValue(x => x.ViewModel.IsSelected)
                .Where(x => !x)
                .Subscribe(_ => SelectedView.FadeTo(0));


            this.WhenAnyValue(x => x.ViewModel.IsSelected)
                .Where(x => x)
                .Subscribe(_ => SelectedView.FadeTo(1));
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A binding context of any other type leaves ViewModel null.
            ViewModel = BindingContext as MeasurementsViewModel;
        }
    }
}
