/*
 * Builds the weight program invitation screen on the shared invitation base page. The page
 * overrides GetProgramContentView to return fixed program text and three icon rows made by
 * HowItHelpsView, styled through the injected IStyles. The view model forwards its lazy services
 * to the base and sets only the onboarding page name.
 */
using FFImageLoading.Forms;
using Prism.Navigation;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.HealthProgram.Invitation;
using BraraRen.Mobile.Core.Style;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Services.Reload;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.Weight
{
    /// <summary>
    /// Registers InvitationId as a reload parameter for this page; the second argument is passed
    /// through as given.
    /// </summary>
    [ReloadParameter("InvitationId", "vwQAOen1nxo")]

    public class WeightHealthProgramInvitationPage : HealthProgramInvitationBasePage
    {
        public WeightHealthProgramInvitationPage(
            WeightHealthProgramInvitationViewModel baseViewModel,
            IStyles styles) : base(baseViewModel, styles)
        {
        }


        /// <summary>
        /// Supplies the program-specific body for the base invitation page: an intro paragraph, a
        /// bold heading, three benefit rows and a closing note, each with a bottom margin to space
        /// the stack.
        /// </summary>
        protected override View GetProgramContentView() => new StackLayout()
        {
            Children =
            {
                new Label
                {
                    // The intro text goes through the markdown-to-formatted-string extension, so
                    // it can carry inline formatting; 16 is passed as the size, matching the other
                    // labels.
                    FormattedText = "Get regular support on your weight loss journey. We walk you through each step of the way, from understanding how to safely use your medication, to tips and tricks to achieve and maintain your target weight.".ToFormattedStringFromMarkdownString(16)
                }.Margins(bottom: 16),
                new Label { Text = "You'll get" }.Font("Bold", 16).Margins(bottom: 12),
                HowItHelpsView(Images.ProgramImage("web-video"), "Instructional videos for taking your medication properly"),
                HowItHelpsView(Images.ProgramImage("measure"), "Track your progress with regular app check ins"),
                HowItHelpsView(Images.ProgramImage("web-page"), "Tips to set achievable goals and develop healthy habits"),
                new Label { Text = "The program is FREE for MelveNor Zalretor customers, and you can leave at any time."}.Font(size: 16).Margins(bottom: 12)
            }
        };

        /// <summary>
        /// Builds one benefit row: an Auto column sized by the 44-unit icon frame, and a Star
        /// column where the text takes the remaining width.
        /// </summary>
        public View HowItHelpsView(ImageSource image, string content) => 
            new Grid()
            {
                ColumnDefinitions = Columns.Define(Auto, Star),
                Children =
                {
                    new Frame
                    {
                        // A radius of 22 is half of the 44 size set below, which makes the tinted
                        // frame a circle around the icon; change both together.
                        CornerRadius = 22f,
                        BackgroundColor = Styles.AppColours.Primary.MultiplyAlpha(0.1f),
                        Content = new CachedImage
                        {
                            HeightRequest = 44, WidthRequest = 44, Aspect = Aspect.AspectFill,
                            Source = image
                        }.CenterVertical()
                    }.Size(44).Column(0),
                    new Label { Text = content }.Font(size: 16).Margins(8, 0, 0, 0).CenterVertical().TextLeft().Column(1)
                }
            }.Margins(bottom: 12);
    }

    /// <summary>
    /// Joining a weight program goes through the weight onboarding flow.
    /// </summary>
    public class WeightHealthProgramInvitationViewModel : HealthProgramInvitationBaseViewModel
    {
        public WeightHealthProgramInvitationViewModel(
            System.Lazy<Serilog.ILogger> loggerFactory, 
            System.Lazy<INavigationService> navigationServiceFactory, 
            System.Lazy<Services.HealthProgram.IHealthProgramService> healthProgramServiceFactory, 
            System.Lazy<Services.Core.Dialog.IMobileDialogService> mobileDialogServiceFactory)
            : base(loggerFactory, 
                   navigationServiceFactory, 
                   healthProgramServiceFactory, 
                   mobileDialogServiceFactory)
        {
        }

        /// <summary>
        /// The only override here names the page that joining navigates into, so joining a weight
        /// program opens the weight onboarding flow.
        /// </summary>
        protected override string? OnboardingFlowPage => "WeightOnboardingFlowPage";
    }

}
