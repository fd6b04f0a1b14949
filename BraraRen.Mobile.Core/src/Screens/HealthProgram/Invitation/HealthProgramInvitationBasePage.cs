/*
 * Builds the invitation screen as a scrolling body over a fixed bar holding the two buttons, with
 * an error label placed in the same outer grid cell. The constructor builds every view first and
 * only then creates the ScreenStateManager, passing it this page, the view model and the page's
 * disposables. The IScreenStateView members give the manager the main grid, the error label and
 * the busy indicator, and OnData receives the fetched invitation. Subclasses add their own body by
 * overriding GetProgramContentView. That override runs inside this base constructor, before any
 * constructor body of the subclass has run.
 */
using BraraRen.DTO.HealthProgram.HealthProgram;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using FFImageLoading.Forms;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.Invitation
{
    /// <summary>
    /// Invitation to a health program: hero image, title and subtitle, the program's own content
    /// (GetProgramContentView, overridden per program) and the join / decline buttons.
    /// </summary>
    public class HealthProgramInvitationBasePage :
        SelrefenDetailPage<HealthProgramInvitationBaseViewModel>,
        IScreenStateView<GetCustomerHealthProgramInvitationResponse>
    {
        /// <summary>
        /// Names the inner grid's rows for Rows.Define. Content takes all the height the buttons
        /// leave (Star), and Actions is sized to the buttons (Auto), so the buttons stay pinned
        /// while the body scrolls.
        /// </summary>
        public enum Row
        {
            Content,
            Actions
        }

        /// <summary>
        /// These fields are set through Assign while GetContent builds the layout, so they stay
        /// null until the constructor has set Content. OnData and the IScreenStateView members read
        /// them.
        /// </summary>
        private CachedImage HeroImage;
        private Label TitleLabel;
        private Label SubtitleLabel;
        private Grid MainGrid;
        private Label ErrorLabel;

        public ScreenStateManager<GetCustomerHealthProgramInvitationResponse> ScreenStateManager { get; }

        public HealthProgramInvitationBasePage(HealthProgramInvitationBaseViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, "Health program");

            // Content has to be built before the manager is created, so that MainGrid, ErrorLabel
            // and the labels OnData writes to already exist when the manager is handed this page.
            Content = GetContent();

            ScreenStateManager = new ScreenStateManager<GetCustomerHealthProgramInvitationResponse>(this, viewModel, Disposables);
        }

        /// <summary>
        /// The body shown between the subtitle and the buttons; programs override it with their own
        /// description.
        /// </summary>
        protected virtual View GetProgramContentView() => new ContentView();

        /// <summary>
        /// The outer grid has one cell holding both the main grid and the error label, so the two
        /// lie over each other in the same space. GetProgramContentView is called here, during
        /// construction, and its view sits between the subtitle and the end of the scrolling stack.
        /// </summary>
        private View GetContent() => new Grid
        {
            Children =
            {
                new Grid
                {
                    RowDefinitions = Rows.Define((Row.Content, Star), (Row.Actions, Auto)),
                    RowSpacing = 0,
                    Children =
                    {
                        new ScrollView
                        {
                            Content = new StackLayout
                            {
                                Spacing = 0,
                                Children =
                                {
                                    new CachedImage { Aspect = Aspect.AspectFill, HeightRequest = 180 }
                                        .Assign(out HeroImage),
                                    new StackLayout
                                    {
                                        Padding = new Thickness(20, 20, 20, 0),
                                        Children =
                                        {
                                            new Label { FontFamily = Fonts.Bold, FontSize = 22 }
                                                .Margins(bottom: 4)
                                                .Assign(out TitleLabel),
                                            new Label { FontSize = 16, TextColor = Styles.AppColours.GreyBlue }
                                                .Margins(bottom: 16)
                                                .Assign(out SubtitleLabel),
                                            GetProgramContentView()
                                        }
                                    }
                                }
                            }
                        }.Row(Row.Content),
                        new StackLayout
                        {
                            Padding = new Thickness(20, 10, 20, 10),
                            BackgroundColor = Color.White,
                            Children =
                            {
                                new Button { Text = "Join program", Command = ViewModel.JoinCommand }
                                    .SetStyle(SelrefenButtonStyle.Primary)
                                    .AsyncWrapped(),
                                new Button { Text = "No thanks", Command = ViewModel.DeclineCommand }
                                    .SetStyle(SelrefenButtonStyle.Secondary)
                                    .AsyncWrapped(true)
                            }
                        }.Row(Row.Actions)
                    }
                }.Assign(out MainGrid),
                FormHelpers.ErrorLabel("retrieve your invitation").Center().Assign(out ErrorLabel)
            }
        };

        /// <summary>
        /// These explicit implementations hand the screen state manager the parts of the layout it
        /// works with; the busy indicator comes from the base page.
        /// </summary>
        View IScreenStateView<GetCustomerHealthProgramInvitationResponse>.MainContent => MainGrid;

        View IScreenStateView<GetCustomerHealthProgramInvitationResponse>.ErrorContent => ErrorLabel;

        ActivityIndicator IScreenStateView<GetCustomerHealthProgramInvitationResponse>.LoadingContent => BusyIndicator;

        /// <summary>
        /// Null data or null metadata leaves both labels empty and hides the hero image. For
        /// example, Title "Quit smoking program" with ShortTitle "Quit" sets the header to "Quit".
        /// With no ShortTitle the full title is used, and with no Title the header keeps "Health
        /// program".
        /// </summary>
        Task IScreenStateView<GetCustomerHealthProgramInvitationResponse>.OnData(GetCustomerHealthProgramInvitationResponse data)
        {
            var metadata = data?.ProgramMetadata;

            if (metadata?.Title is { } title)
                HeaderTitle = metadata.ShortTitle ?? title;

            TitleLabel.Text = metadata?.Title;
            SubtitleLabel.Text = metadata?.Subtitle;
            // A null, empty or whitespace-only URI hides the image. The source is only assigned
            // when the image is visible, so a blank URI leaves any earlier source in place but
            // hidden.
            HeroImage.IsVisible = !string.IsNullOrWhiteSpace(metadata?.HeroUri);
            if (HeroImage.IsVisible)
                HeroImage.Source = metadata.HeroUri;

            // All the work above is synchronous, so a completed task is returned.
            return Task.CompletedTask;
        }
    }
}
