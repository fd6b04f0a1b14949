/*
 * Builds the Security menu as a grouped CollectionView bound to the view model's MenuItems. Each
 * MenuSectionModel shows its Title as a header, and each item is drawn by MenuItemCell. The
 * constructor sets the header and content, then calls SetBindings, which is empty.
 */
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.More.MenuSupport;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.More.Security
{
    public class MySecurityPage : SelrefenDetailPage<MySecurityViewModel>
    {
        protected override bool ExpectedPresentationIsTabbedHint => true;
        
        public MySecurityPage(MySecurityViewModel viewModel, IStyles styles)
            : base(viewModel, styles)
        {
            SetHeaderStyle(SelrefenDetailPageHeaderStyle.More, "Security");
            SetContent();
            SetBindings();
        }

        private void SetBindings()
        {

        }

        private void SetContent()
        {
            // A 10-unit white strip heads the list, and a 20-unit footer after each group spaces
            // the sections apart. Bind with only a path targets the list's default bindable
            // property and resolves against its binding context.
            var listView = new CollectionView()
            {
                IsGrouped = true,
                Header =  new BoxView {BackgroundColor = Color.White}.Height(10),
                GroupFooterTemplate =
                    new DataTemplate(() => new BoxView()
                    .Height(20)),
                ItemTemplate = new DataTemplate(() => new MenuItemCell()),
                GroupHeaderTemplate = new DataTemplate(() => new Label
                {
                    TextColor = Styles.AppColours.GreyWeb,
                    FontSize = 16,
                    FontFamily = "Semibold"
                }.Padding(20, 10).Bind(nameof(MenuSectionModel.Title)))
            }.Bind(nameof(MySecurityViewModel.MenuItems));

            Content = listView;
        }
    }
}
