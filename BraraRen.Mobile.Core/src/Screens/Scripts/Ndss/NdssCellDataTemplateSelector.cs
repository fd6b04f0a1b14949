/*
 * Chooses how each NDSS list item is drawn: the null-object item gets an explanatory empty-state
 * label, a real product gets a tappable NdssProductCell, and anything else gets a zero-height
 * placeholder. The three templates are built once in the constructor. The product template's tap
 * commands are bound against the view model passed in, not against each cell's binding context.
 */
using BraraRen.Mobile.Core.Screens.Scripts.Views;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Scripts.Ndss
{
    public class NdssCellDataTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate _blankTemplate;
        private readonly DataTemplate _cellTemplate;
        private readonly DataTemplate _emptyStateTemplate;

        /// <summary>
        /// The view model is taken as object. The bindings look up ShoNdssProductDetailsCommand and
        /// NdssProductAddButtonTappedCommand on it by name, and the "." parameter path passes the
        /// tapped row's item as the command parameter.
        /// </summary>
        public NdssCellDataTemplateSelector(object viewModel)
        {
            _blankTemplate = new DataTemplate(() =>
            {
                return new ViewCell()
                {
                    View = new BoxView() { HeightRequest = 0 }
                };
            });

            _cellTemplate = new DataTemplate(() =>
            {
                return new ViewCell()
                {
                    View = new NdssProductCell()
                        .BindTapGesture(
                            nameof(ScriptListViewModel.ShoNdssProductDetailsCommand),
                            viewModel,
                            "."
                        )
                        .WithButton(b =>
                            b.BindTapGesture(
                                nameof(ScriptListViewModel.NdssProductAddButtonTappedCommand),
                                viewModel,
                                "."
                            )
                        )
                };
            });
            
            _emptyStateTemplate = new DataTemplate(() =>
            {
                return new ViewCell
                {
                    View = new Label
                    {
                        Text = "NDSS items will appear here when you add them to your list.",
                        FontSize = 14,
                        Margin = new Thickness(30, 10)
                    }
                };
            });
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // NullNdssProductViewModel is tested first, so it still gets the empty state if it is
            // also an NdssProductViewModel.
            return item switch
            {
                NullNdssProductViewModel => _emptyStateTemplate,
                NdssProductViewModel vm => _cellTemplate, 
                _ => _blankTemplate
            };
        }
    }
    
}
