/*
 * Shows an information dialog explaining how medications due around the order date are grouped,
 * and which medications can be ordered at the selected pharmacy. The constructor sets the dialog's
 * relative width and then builds the content once. The content is a padded, shadowless frame
 * holding a grid with a close icon and four text labels. The view model adds nothing of its own,
 * so the close command comes from its dialog base class.
 */
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Extensions.Controls.Grid;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Screens.Abstractions.Dialog;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using Prism.Services.Dialogs.Xaml;

namespace BraraRen.Mobile.Core.Screens.Order.AddAllDue
{
    public class AddMedsToMyOrderDialogView
        : BaseContentView<AddMedsToMyOrderDialogViewModel>, IDialog
    {
        public AddMedsToMyOrderDialogView(AddMedsToMyOrderDialogViewModel viewModel, IStyles styles)
            : base(viewModel, styles)
        {
            // Asks the Prism dialog host to size this view at 0.7 of the available width.
            DialogLayout.SetRelativeWidthRequest(this, 0.7d);

            SetContent();
        }

        private void SetContent()
        {
            Rower r = new();

            Content = new Frame
            {
                Padding = 20,
                HasShadow = false,
                Content = new Grid
                {
                    RowSpacing = 4,
                    Children =
                    {
                        new Label
                        {
                            // This icon has no Row call, so it stays in the grid's default row 0
                            // and sits at the right edge. Tapping it runs the inherited
                            // CloseCommand through the native touch effect.
                            Text = "\uf057",
                            FontFamily   = "fa6-solid",
                            FontSize = 16,
                            TextColor = Styles.AppColours.GreyWeb
                        }
                            .Right()
                            .WithNativeTouchEffect(ViewModel.CloseCommand),

                        DialogLabel("Medications Due", bold: true, large: true).Row(r.Next()),

                        DialogLabel("We make ordering your medications easier by grouping medications due that are due 3 days before, or past, your order due date.\r\n\r\nIf you have ePrescriptions, we also automatically add them to ready for order.")
                            .Row(r.Next())
                            .Margins(bottom: 20),

                        DialogLabel("Medications available to order", bold: true, large: true).Row(r.Next()),
                        DialogLabel("These are medications that are available to order at your selected pharmacy.\r\n\r\nYou may have scripts that are tied to other Northwind Chemists pharmacies.").Row(r.Next()),
                    }
                }
                .AutoStackRows()
            };
        }

        /// <summary>
        /// Both flags only switch the font. For example, headings pass both as true and get
        /// Semibold at size 16, while body text gets Regular at size 14, left-aligned both as a
        /// view and as text.
        /// </summary>
        public Label DialogLabel(string text, bool bold = false, bool large = false) =>
            new Label
            {
                Text = text,
                FontFamily = bold ? "Semibold" : "Regular",
                FontSize = large ? 16 : 14,
            }
            .Left()
            .TextLeft();
    }


    public class AddMedsToMyOrderDialogViewModel
        : DialogBaseViewModel
    {
        public AddMedsToMyOrderDialogViewModel(System.Lazy<Serilog.ILogger> loggerFactory)
            : base(loggerFactory)
        {
        }
    }
}
