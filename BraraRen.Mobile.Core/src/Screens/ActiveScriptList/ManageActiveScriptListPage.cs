/*
 * A detail page that lists the consents of one MySL link, with an unlink button beneath them. The
 * constructor hands the page and its view model to a ScreenStateManager. That manager reaches the
 * collection, the error label and the busy indicator through the explicit IScreenStateView
 * members. Items come from a binding to the view model's Consents, which the view model fills
 * whenever its Data changes, so OnData has nothing left to do.
 */
using CustomerApi.Shared.DTO.ActiveScriptList;
using BraraRen.DTO;
using BraraRen.DTO.ActiveScriptList;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList;

using Abstractions.ScreenState;

public class ManageActiveScriptListPage
    : SelrefenDetailPage<ManageActiveScriptListViewModel>, IScreenStateView<GetAslResponseDTO>
{
    /// <summary>
    /// Assigned inside SetContent through Assign, and MainContent returns it, so it stays null
    /// until SetContent has run.
    /// </summary>
    public CollectionView CollectionView;
    public Label ErrorLabel;

    View IScreenStateView<GetAslResponseDTO>.MainContent => CollectionView;
    View IScreenStateView<GetAslResponseDTO>.ErrorContent => ErrorLabel;
    ActivityIndicator IScreenStateView<GetAslResponseDTO>.LoadingContent => BusyIndicator;

    public ScreenStateManager<GetAslResponseDTO> ScreenStateManager { get; set; }

    public ManageActiveScriptListPage(
        ManageActiveScriptListViewModel viewModel,
        Style.IStyles styles
    ) : base(viewModel, styles)
    {
        ScreenStateManager = new ScreenStateManager<GetAslResponseDTO>(this, viewModel, Disposables);

        SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, "MySL");

        SetContent();
    }

    private void SetContent()
    {
        // The error label and the collection share one grid cell, and the collection starts at
        // Opacity 0, so it stays hidden until something raises its opacity. Each item binds to the
        // item itself through the "." path and is shown as its ToJson text, and the footer button
        // runs the view model's DeactivateCommand.
        Content = new Grid()
        {
            Children =
            {
                FormHelpers.ErrorLabel("retrieve your MySL overview")
                    .Assign(out ErrorLabel),

                new CollectionView {
                    Opacity = 0,
                    ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                    {
                        ItemSpacing = 5,
                    },
                    Header = new StackLayout
                    {
                        Children =
                        {
                            new Label
                            {
                                Text = "MySL",
                                FontSize = 16,
                                FontFamily = "Bold"
                            }
                            .Margin(new Thickness(20, 0, 20, 0))
                        }
                    },
                    ItemTemplate = new DataTemplate(() => new ContentView
                    {
                        Content = new Label()
                            .Bind(Label.TextProperty,  "." ,convert: (object o) => o?.ToJson())
                    }.Padding(20,5)),
                    Footer = new ContentView
                    {
                        Content = new Button
                        {
                            Text = "Unlink",
                            Command = ViewModel.DeactivateCommand
                        }
                        .SetStyle(Scene.Models.SelrefenButtonStyle.Destructive)
                        .Margin(20, 10)
                    }
                }
                .Bind(ItemsView.ItemsSourceProperty,nameof(ManageActiveScriptListViewModel.Consents))
                .Assign(out CollectionView)
            }
        };
    }

    /// <summary>
    /// Required by IScreenStateView; the list already updates through the Consents binding, so this
    /// just returns a completed task.
    /// </summary>
    public Task OnData(GetAslResponseDTO data)
    {
        return Task.CompletedTask;
    }
}
