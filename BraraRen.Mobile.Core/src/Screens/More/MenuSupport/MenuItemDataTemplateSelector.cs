/*
 * Chooses menu cell templates. Navigation items and anything unrecognised share one template built
 * once. Each toggle item gets a new template whose cell binds its toggle to that item's BindTo
 * path and AncestorType.
 */
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.More.MenuSupport
{
    public class MenuItemDataTemplateSelector : DataTemplateSelector
    {
        public readonly DataTemplate _actionTemplate;

        public MenuItemDataTemplateSelector()
        {
            _actionTemplate = new DataTemplate(() =>
            {
                var cell = new MenuItemCell();

                return cell;
            });
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return item switch
            {
                NavigationMenuItemModel model => _actionTemplate,
                ToggleMenuItemViewModel toggleItemViewModel => new DataTemplate(() => new MenuItemCell().SetToggleBinding(toggleItemViewModel.BindTo, toggleItemViewModel.AncestorType)),
                _ => _actionTemplate
            };
        }
    }
}
