/*
 * Observable collection of menu items that forms one titled section with an optional footer.
 */
using System.Linq;
using MvvmHelpers;

namespace BraraRen.Mobile.Core.Screens.More.MenuSupport;

public class MenuSectionModel : ObservableRangeCollection<MenuItemModel>
{
    public string Title { get; set; }

    public string Footer { get; set; }

    public MenuSectionModel()
    {
    }

    public MenuSectionModel(string title) => Title = title;

    public MenuSectionModel(string title, params MenuItemModel[] items)
    {
        Title = title;

        // Null items are skipped, so callers can pass conditional entries that evaluate to null.
        AddRange(items.Where(x => x != null));
    }
}
