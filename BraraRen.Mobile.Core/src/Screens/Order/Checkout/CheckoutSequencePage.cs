/*
 * Base page for the checkout steps: it stacks the breadcrumb strip, a faint divider and a content
 * slot in a two-row grid, and marks the breadcrumb with the subclass's stage.
 */
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Style;
using Prism.Navigation;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
    public abstract class CheckoutSequencePage<TViewModel> : SelrefenDetailPage<TViewModel>
        where TViewModel : ViewModelBase
    {
        /// <summary>
        /// Read inside the base constructor, before any subclass constructor body runs, so
        /// overrides must not depend on fields those bodies set.
        /// </summary>
        public abstract CheckoutStage Stage { get; }
        private ContentView MainContentView;

        /// <summary>
        /// Hides the page's own Content so subclasses fill the second grid row rather than
        /// replacing the whole layout; it only works once the constructor has assigned
        /// MainContentView.
        /// </summary>
        public View Content
        {
            get => MainContentView.Content;
            set => MainContentView.Content = value;
        }

        public ActivityIndicator LoadingIndicator;

        public override Color InnerBackgroundColour => Color.White;

        public CheckoutSequencePage(TViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, "Checkout");
            LoadingIndicator = BusyIndicator;
            base.Content = new Grid
            {
                RowSpacing = 0,
                RowDefinitions = Rows.Define(Auto, Star),
                Children =
                {
                    (new CheckoutSequenceBreadcrumbView()).FillHorizontal().SetStage(Stage),
                    new BoxView { BackgroundColor = System.Drawing.Color.Gray.MultiplyAlpha(0.2f)}.Height(1).Bottom(),
                    new ContentView().Assign(out MainContentView).Row(1)
                }
            };
        }
    }
}
