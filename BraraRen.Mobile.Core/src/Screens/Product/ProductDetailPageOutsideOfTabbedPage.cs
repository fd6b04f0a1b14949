using BraraRen.Mobile.Core.Style;

namespace BraraRen.Mobile.Core.Screens.Product;

/// <summary>
/// This ProductDetailPage does NOT use a TabbedPage as it's parent (so for
/// example, if not loading via the tabbed UI).
/// You need to create a new instance of it each time it's opened (eg, nav away
/// and back to, or have previously opened the page.
/// </summary>
public class ProductDetailPageOutsideOfTabbedPage : ProductDetailPage
{
    /// <summary>
    /// Tells the base page it is not hosted in a TabbedPage, so it does not assume tabbed
    /// presentation.
    /// </summary>
    protected override bool ExpectedPresentationIsTabbedHint => false;

    /// <summary>
    /// As the summary says, this page needs a new instance each time it is opened.
    /// </summary>
    public ProductDetailPageOutsideOfTabbedPage(ProductDetailViewModel viewModel, IStyles styles) : base(viewModel, styles)
    {
    }
}
