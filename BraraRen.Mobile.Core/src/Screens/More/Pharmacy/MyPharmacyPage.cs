/*
 * Shows the user's primary pharmacy, or a prompt to pick one, and gives a ScreenStateManager the
 * views it uses for main, error and loading content. The constructor creates the manager, sets the
 * "Pharmacy" header and builds a three-row grid. OnData receives either a store profile view model
 * or Unit, meaning no primary store. It then updates the bottom button's style and text, the title
 * label and the profile container to match. The bottom button runs the view model's
 * SearchPharmacyCommand, which opens store selection.
 */
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Screens.StoreLookup;
using BraraRen.Mobile.Core.Style;
using OneOf;
using OneOf.Types;
using ReactiveUI;
using Splat;
using System.Reactive;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.More.Pharmacy
{
    public class MyPharmacyPage : SelrefenDetailPage<MyPharmacyViewModel>, IScreenStateView<OneOf<StoreProfileViewModel, Unit>>
    {
        /// <summary>
        /// Assigned inside SetContent through Assign; the null! initializer only quiets nullable
        /// warnings until then, and the same holds for the other view fields.
        /// </summary>
        public Label ErrorLabel = null!;

        private View BoxView = null!;
        private Button SetPharmacyButton = null!;
        private View BottomMenuContentView = null!;

        private View NoStoreSelectedView = null!;

        private Label StoreTitleLabel = null!;

        private ContentView StoreProfileContainerView = null!;

        protected override bool ExpectedPresentationIsTabbedHint => true;

        protected override bool IncludeBottomPadding => false;

        View IScreenStateView<OneOf<StoreProfileViewModel, Unit>>.MainContent => BoxView;

        View IScreenStateView<OneOf<StoreProfileViewModel, Unit>>.ErrorContent => ErrorLabel;

        /// <summary>
        /// The loading state reuses the busy indicator from the base page rather than a view of its
        /// own.
        /// </summary>
        ActivityIndicator IScreenStateView<OneOf<StoreProfileViewModel, Unit>>.LoadingContent => base.BusyIndicator;

        public ScreenStateManager<OneOf<StoreProfileViewModel, Unit>> ScreenStateManager { get; set; }

        public MyPharmacyPage(MyPharmacyViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            // The page passes itself as the view, so the manager reads the three content members
            // above; Disposables comes from the base page.
            ScreenStateManager = new ScreenStateManager<OneOf<StoreProfileViewModel, Unit>>(this, viewModel, Disposables);

            SetHeaderStyle(SelrefenDetailPageHeaderStyle.More, "Pharmacy");

            SetContent();
        }

        private void SetContent()
        {
            // Rows are Auto, Star and Auto: the hidden error label and the title share row 0, the
            // profile fills row 1, and the white strip in row 2 keeps the button at the bottom.
            // The button text starts empty until OnData gives it a state.
            Grid grid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions = Rows.Define(Auto, Star, Auto),
                Children  =
                {
                    FormHelpers.ErrorLabel("load your pharmacy profile").Invoke(x => x.IsVisible = false).Assign(out ErrorLabel!),
                    new Label
                    {
                        Margin = new Thickness(20, 20, 20, 0),
                        FontSize = 18,
                        FontAttributes = FontAttributes.Bold,
                        TextColor = Styles.AppColours.Accent
                    }.Assign(out StoreTitleLabel!).Top(),
                    new ContentView()
                        .Row(1)
                        .Top()
                        .Assign(out StoreProfileContainerView!),
                    new ContentView  
                    {
                        BackgroundColor = Color.White,
                        Content = new Button
                        {
                            Text = "",
                            Command = ViewModel.SearchPharmacyCommand

                        }.Assign(out SetPharmacyButton!).AsyncWrapped().Margins(20, 10, 20, 10)
                    }.Row(2).Assign(out BottomMenuContentView!),
                }
            };

            Content = grid;
        }

        public async Task OnData(OneOf<StoreProfileViewModel, Unit> data)
        {
            // MyPharmacyViewModel.GetFromCache returns a T0 holding null, so a null profile means
            // there is nothing to show yet and the current content is left alone.
            if (data.IsT0)
            {
                if (data.Value == null)
                { 
                    return;
                }
            }

            // After the guard, data.Value is either Unit or a non-null StoreProfileViewModel, so
            // one of the two arms always matches. The state task is not awaited, so the title and
            // profile updates below go ahead at once.
            SetPharmacyButton.SetState(data.Value switch
            {
                Unit => new SelrefenButtonState(SelrefenButtonStyle.Primary, "Search Pharmacy"),
                StoreProfileViewModel => new SelrefenButtonState(SelrefenButtonStyle.Secondary, "Change Pharmacy")
            }).FireAndForgetSafeAsync();
          
            // With no store, the title label holds the explanatory prompt; with a store, it holds
            // the store name.
            StoreTitleLabel.Text = data.Value switch
            {
                Unit => "Set your local pharmacy for new orders.\r\n\r\nScripts that are left on file with your Brightwell Chemists pharmacy, will be the pharmacy that you can reorder your repeat scripts.",
                StoreProfileViewModel store => store.Store.StoreName

            };

            // Setting null clears a profile shown earlier, for example when a later fetch finds no
            // primary store.
            StoreProfileContainerView.Content = data.Value is StoreProfileViewModel spvm
                ? new ScrollView { Content = new StoreProfileView(spvm, Styles) }
                : null;
        }
    }
}
