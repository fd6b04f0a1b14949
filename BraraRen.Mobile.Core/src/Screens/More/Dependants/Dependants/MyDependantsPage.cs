/*
 * Lists the user's dependants and opens the editor for one when it is tapped. The page builds a
 * grid holding an error label and a collection view bound to the view model's Dependants. It
 * exposes those two views, plus the busy indicator, to a ScreenStateManager through the
 * IScreenStateView members.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using BraraRen.DTO.Shared;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.More.Dependants.Dependants
{
    public class MyDependantsPage : SelrefenDetailPage<MyDependantsViewModel>,
        IScreenStateView<List<CustomerStubDTO>>
    {
        public CollectionView CollectionView;
        public Label ErrorLabel;
        protected override bool ExpectedPresentationIsTabbedHint => true;

        /// <summary>
        /// These getters return the fields as they are at call time, so they return null until
        /// SetContent has assigned them.
        /// </summary>
        View IScreenStateView<List<CustomerStubDTO>>.MainContent => CollectionView;
        View IScreenStateView<List<CustomerStubDTO>>.ErrorContent => ErrorLabel;
        ActivityIndicator IScreenStateView<List<CustomerStubDTO>>.LoadingContent => BusyIndicator;
        public ScreenStateManager<List<CustomerStubDTO>> ScreenStateManager { get; set; }

        public MyDependantsPage(MyDependantsViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            // The manager is created before SetContent runs, so the content views do not exist yet
            // at this point.
            ScreenStateManager = new ScreenStateManager<List<CustomerStubDTO>>(this, viewModel, Disposables);
            this.SetHeaderStyle(SelrefenDetailPageHeaderStyle.MoreWithoutMy, "Family Mode ™");
            SetContent();
        }

        private void SetContent()
        {
            // Both children sit in the same grid cell, one over the other.
            Content = new Grid
            {
                Children =
                {
                    FormHelpers.ErrorLabel("retrieve family details").Assign(out ErrorLabel),
                    new CollectionView()
                    {
                        Header = new ContentView()
                        {
                            Content = new Label()
                            {
                                Margin = new Thickness(20),
                                FontSize = 16,
                                Text = "Manage the medications of family members or people you care for.\r\n\r\nAsk your pharmacist to set this up for you. Once added, dependants and their medications may take a minute to appear in your profile"
                            }
                        },
                        ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                        { ItemSpacing = 5 },
                        ItemTemplate = new DataTemplate(() =>
                        {
                            // The template runs once for each displayed item, and each cell takes
                            // its list item as its binding context. Taps reach
                            // EditDependantCommand through the touch effect.
                            return new ContentView()
                            {
                                Padding = new Thickness(20,5),
                                Content = new DependantCell().WithNativeTouchEffect(ViewModel.EditDependantCommand)
                            };
                        })
                    }.Bind(ItemsView.ItemsSourceProperty,nameof(MyDependantsViewModel.Dependants))
                     .Assign(out CollectionView)
                }
            };
        }

        private void CellTapped(DependantCell arg)
        {
            // Wraps the cell's item in a one-value observable and passes it to the command, which
            // runs only if it can execute at that moment.
            Observable.Return((CustomerStubDTO)arg.BindingContext).InvokeCommand(ViewModel.EditDependantCommand);
        }

        public async Task OnData(List<CustomerStubDTO> data)
        {

        }
    }
}
