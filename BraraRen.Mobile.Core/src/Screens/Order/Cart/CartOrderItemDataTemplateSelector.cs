/*
 * Chooses a cart row template from the runtime type of each item view model. The four order item
 * kinds each get a template that builds a CartOrderItemView, and anything else gets an empty
 * ContentView. The constructor flags are fixed per selector: readOnly is passed into every created
 * row, and wrapInViewCell wraps each view in a ViewCell, which ListView requires, while the bare
 * views suit controls that take plain Views.
 */
namespace BraraRen.Mobile.Core.Screens.Order.Cart;

public class CartOrderItemDataTemplateSelector : DataTemplateSelector
{
    private readonly DataTemplate _ecommTemplate;
    private readonly DataTemplate _medicationTemplate;
    private readonly DataTemplate _photoScriptTemplate;
    private readonly DataTemplate _ndssItemTemplate;
    private readonly DataTemplate _emptyTemplate;

    public CartOrderItemDataTemplateSelector(
        bool readOnly = false,
        bool wrapInViewCell = false)
    {
        // Each template's factory lambda runs once per realised row, so every row gets a fresh
        // view that captures the same readOnly value.
        _ecommTemplate = wrapInViewCell
            ? new DataTemplate(() => new ViewCell { View = new CartOrderItemView(readOnly) })
            : new DataTemplate(() => new CartOrderItemView(readOnly));
        _medicationTemplate = wrapInViewCell
            ? new DataTemplate(() => new ViewCell { View = new CartOrderItemView(readOnly) })
            : new DataTemplate(() => new CartOrderItemView(readOnly));
        _photoScriptTemplate = wrapInViewCell
            ? new DataTemplate(() => new ViewCell { View = new CartOrderItemView(readOnly) })
            : new DataTemplate(() => new CartOrderItemView(readOnly));
        _ndssItemTemplate = wrapInViewCell
            ? new DataTemplate(() => new ViewCell { View = new CartOrderItemView(readOnly) })
            : new DataTemplate(() => new CartOrderItemView(readOnly));
        _emptyTemplate =
            wrapInViewCell ? new DataTemplate(() => new ViewCell { View = new ContentView() }) : new DataTemplate(() => new ContentView());
    }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        // Type patterns never match null, so a null item also falls through to the empty template.
        return item switch
        {
            EcommerceOrderItemViewModel => _ecommTemplate,
            PrescriptionOrderItemViewModel => _medicationTemplate,
            PhotoScriptOrderItemViewModel => _photoScriptTemplate,
            NdssOrderItemViewModel => _ndssItemTemplate,
            _ => _emptyTemplate,
        };
    }
}
