/*
 * Shows a full-screen update prompt built from the view model's Alert: its title goes in the
 * header, its message in a scrollable, centred label, and each of its options becomes a styled
 * button in a white stack at the bottom. The whole content tree is rebuilt every time the page
 * appears. It starts fully transparent and fades in, so the header settings and buttons are all in
 * place before anything shows. Tapping a button runs the view model's command for that option's
 * URL.
 */
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Style;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.MandatoryUpdate
{
    public class MandatoryUpdatePage : SelrefenFramePage<MandatoryUpdateViewModel>
    {
        private StackLayout ActionsStack;

        public MandatoryUpdatePage(MandatoryUpdateViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            ShouldRemoveBottomPadding = false;
        }

        protected override bool ExpectedPresentationIsTabbedHint => false;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ContentBackgroundColour = Color.White;
            HeaderTextAlignment = TextAlignment.Center;
            HeaderTitle = ViewModel?.Alert?.Title;
            HeaderMargin = new Thickness(20, 30, 20, 20);

            // The grid starts at opacity 0 so the FadeTo call at the end of this method can reveal
            // the finished layout in one step.
            Content = new Grid
            {
                Opacity = 0,
                RowDefinitions = Rows.Define(
                    Star,
                    Auto
                    ),
                RowSpacing = 0,
                BackgroundColor = Styles.AppColours.BackgroundColour,

                Children =
                {
                    new ScrollView
                    {
                        Content = new Label
                        {
                            Text = ViewModel.Alert?.Message,
                        }
                            .Margin(20)
                            .Top()
                            .TextCenter()
                    },

                    new StackLayout
                    {
                        Padding = new Thickness(20,20,20,0),
                        TranslationY = 1, // 1px overlap to match SelrefenFramePage background colour and not show TextColourHighContrast
                        BackgroundColor = Color.White,
                    }
                    .Bottom()
                    .Assign(out ActionsStack)
                },
            };

            // Buttons are added in the order the options come in, so the first option sits at the
            // top of the stack. An empty option list leaves the stack with no buttons.
            foreach (var option in ViewModel.Alert.Options)
            {
                // Each button gets its own command from LaunchUrlCommand, built from that option's
                // URL. Any option kind other than Primary, Secondary or Destructive falls back to
                // the Secondary style.
                var button = new Button
                {
                    Text = option.Text,
                    Command = ViewModel.LaunchUrlCommand(option.Url)
                }.SetStyle(option.Kind switch
                {
                    BraraRen.DTO.AppVersion.AlertOptionKind.Primary => SelrefenButtonStyle.Primary,
                    BraraRen.DTO.AppVersion.AlertOptionKind.Secondary => SelrefenButtonStyle.Secondary,
                    BraraRen.DTO.AppVersion.AlertOptionKind.Destructive => SelrefenButtonStyle.Destructive,
                    _ => SelrefenButtonStyle.Secondary,
                });

                ActionsStack.Children.Add(button);
            }

            // The fade is not awaited, so OnAppearing returns while opacity moves from 0 to 1 over
            // 250 ms at a constant rate.
            Content.FadeTo(1, 250, Easing.Linear);
        }
    }
}
