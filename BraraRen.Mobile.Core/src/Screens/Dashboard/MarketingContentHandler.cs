/*
 * Shows one image-only marketing element as a rounded, tappable image card. The card is built when
 * the first data arrives, sized from the context width and the image ratio, then faded in from
 * zero opacity. A tap passes Element to the dashboard view model's summary-card command.
 */
using Xamarin.Forms;
using CustomerApi.Shared.Dashboard;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Markup;
using FFImageLoading.Forms;

namespace BraraRen.Mobile.Core.Screens.Dashboard
{
    public class MarketingContentHandler : DashboardSectionHandler<ContentView>
    {
        /// <summary>
        /// Bindable so the tap gesture can read Element as its command parameter through a binding
        /// on this handler.
        /// </summary>
        public static readonly BindableProperty ElementProperty =
            BindableProperty.Create(nameof(Element), typeof(DashboardElement), typeof(MarketingContentHandler), null, BindingMode.TwoWay);

        public DashboardElement Element
        {
            get => (DashboardElement)GetValue(ElementProperty);
            set => SetValue(ElementProperty, value);
        }

        public MarketingContentHandler(DashboardStackContext context) : base(context)
        {
        }

        public override async Task OnSectionData(DashboardSection section)
        {
            await base.OnSectionData(section);

            var marketingContentElement = section.Content
                .OfType<MarketingContentImageOnlyElement>()
                .FirstOrDefault();

            if (marketingContentElement != null)
            {
                if (Content == null)
                {
                    // Built only once an element arrives; later calls reuse the same frame and
                    // image.
                    Content = (ContentView)CreateEmptyContent();
                }

                Element = marketingContentElement;

                Image.Source = marketingContentElement.ImageUrl;
                // The 40 matches the 20-unit side margins set in CreateEmptyContent. Example: a
                // width of 400 and a ratio of 2 give a height of 180.
                Content.Height((Context.Width - 40) / marketingContentElement.ImageRatio);

                Content.FadeTo(1, 250);
            }
        }

        /// <summary>
        /// Set through Assign(out Image) in CreateEmptyContent, so it can only be used after
        /// Content has been created.
        /// </summary>
        FFImageLoading.Forms.CachedImage Image;
        protected override View CreateEmptyContent()
        {
            var content = new Frame { CornerRadius = 10, Opacity = 0 };

            content.Content = new FFImageLoading.Forms.CachedImage { FadeAnimationForCachedImages = true, Aspect = Aspect.AspectFill }
                .Assign(out Image);

            return content
                .Margin(20, 12)
                .BindTapGesture(
                    nameof(DashboardViewModel.ActionSummaryCardTappedCommand),
                    new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(DashboardViewModel), 1),
                    nameof(Element),
                    parameterSource: this
                 );
        }
    }
}
