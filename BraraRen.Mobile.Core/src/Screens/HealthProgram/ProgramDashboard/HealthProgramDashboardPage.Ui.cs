/*
 * Builds a dashboard page from one grid holding three overlapping views: an error label, a loading
 * spinner, and a pull-to-refresh scroll view with six cards wired to view-model commands. The
 * three views are exposed through explicit IScreenStateView members for the ScreenStateManager
 * created with this page. SetBindings pushes each non-null Data value into the cards through
 * OnNewData and mirrors FetchCommand's executing state onto the refresh spinner. It also hands the
 * view model a delegate for fading the content. The Fading subclass adds nothing itself; runtime
 * type checks in this class make it start transparent and fade in on appearing.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.HealthProgram.ProgramDashboard.Views;
using BraraRen.Mobile.Core.Services.Reload;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using Style = Xamarin.Forms.Style;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.ProgramDashboard
{
    [ReloadParameter("InstanceId", "igcAfAXIXw4")]
    public class HealthProgramDashboardPage : SelrefenDetailPage<HealthProgramDashboardViewModel>, IScreenStateView<DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramDashboardResponse>
    {
        /// <summary>
        /// Assigned through Assign(out …) while Content is built in the constructor; OnNewData
        /// calls into them, so they must exist before any data arrives.
        /// </summary>
        public MyTimeTravelCard MyTimeTravelCard;
        public MyMedicationCard MyMedicationCard;
        public MyMeasurementsCard MyMeasurementsCard;
        public MyProgramPlanCard MyProgramPlanCard;
        public MySupportCard MySupportCard;
        public ProgramSuitabilityCard MyProgramSuitabilityCard;
        
        /// <summary>
        /// Returned by the explicit IScreenStateView members at the bottom of the class.
        /// </summary>
        private ScrollView MainScrollView;
        private View ErrorView;
        private ActivityIndicator LoadingView;
        private RefreshView RefreshView;

        protected override bool IncludeBottomPadding => false;

        public ScreenStateManager<DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramDashboardResponse> ScreenStateManager { get; set; }
        
        public HealthProgramDashboardPage(HealthProgramDashboardViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            // Created before Content is built, so these view fields are not yet assigned at this
            // point; it shares the page's Disposables.
            ScreenStateManager = new ScreenStateManager<DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramDashboardResponse>(this, viewModel, Disposables);

            HeaderFontSize = 22;
            // The header starts with an empty title; the Title subscription in SetBindings
            // replaces it once the view model supplies a non-null one.
            SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, "");
            
            // There is one star row and no row or column is set on the children, so all three
            // views fill the same cell and overlap.
            Content = new Grid
            {
                RowDefinitions = Rows.Define(Star),
                Children =
                {
                    FormHelpers.ErrorLabel("retrieve your health program dashboard").Center().Assign(out ErrorView),
                    new ActivityIndicator {IsRunning = true}.Center().Assign(out LoadingView),
                    new RefreshView()
                    {
                        Command = new Command(() => ViewModel.FetchCommand.Execute().Subscribe()),
                        Content = new ScrollView()
                        {
                            Content = new StackLayout()
                            {
                                Padding = 20,
                                Spacing = 16,
                                Children =
                                {
                                    new MyTimeTravelCard().WithNativeTouchEffect(ViewModel.TimeTravelCommand)
                                        .Bind(IsVisibleProperty, nameof(ViewModel.CanTimeTravel))
                                        .Assign(out MyTimeTravelCard),
                                    new MyMedicationCard().WithNativeTouchEffect(ViewModel.ViewCMICommand)
                                        .Assign(out MyMedicationCard),
                                    new MyMeasurementsCard()
                                    {
                                        LogMeasurementButton = { Command = ViewModel.LogMeasurementCommand }
                                    }.WithNativeTouchEffect(ViewModel.ViewMyMeasurementsCommand).Assign(out MyMeasurementsCard),
                                    new MyProgramPlanCard().WithNativeTouchEffect(ViewModel.ViewProgramContentCommand)
                                        .Assign(out MyProgramPlanCard),
                                    new MySupportCard()
                                    {
                                        ActionButton =
                                        {
                                            Command = ViewModel.ViewFaqsCommand
                                        }
                                    }.Assign(out MySupportCard),
                                    new ProgramSuitabilityCard()
                                    {
                                        ActionButton = { Command = ViewModel.LeaveProgramCommand }
                                    }.Assign(out MyProgramSuitabilityCard)
                                }
                            }
                        }.Assign(out MainScrollView)
                    }.Assign(out RefreshView)
                }
            };
            
            // Runs after Content is assigned, because the bindings use RefreshView and Content.
            SetBindings();

            // This checks the runtime type, so only the Fading subclass starts fully transparent
            // until OnAppearing fades it in.
            if (this is FadingHealthProgramDashboardPage)
            {
                Content.Opacity = 0;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (this is FadingHealthProgramDashboardPage)
            {
                // Fades from opacity 0 to 1 over 500 ms.
                Content.FadeTo(1, 500);
            }
        }

        private void SetBindings()
        {
            this.WhenAnyValue(x => x.ViewModel.Title).WhereNotNull().ObserveOn(SynchronizationContext.Current).Subscribe(x => SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, x));

            // Null values are filtered out, so OnNewData never receives null data; the
            // subscription ends when the view model's Disposables is disposed.
            this.WhenAnyValue(x => x.ViewModel.Data).WhereNotNull().Subscribe(OnNewData).DisposeWith(ViewModel.Disposables);
            
            this.WhenAnyObservable(x => x.ViewModel.FetchCommand.IsExecuting)
                .Skip(2)
                .ThrottleToUI(x => x ? TimeSpan.Zero : TimeSpan.FromSeconds(0.33))
                .Subscribe(x => RefreshView.IsRefreshing = x);

            // Lets the view model fade the whole page content to any opacity, using FadeTo's
            // default duration.
            ViewModel.FadeTo = async opacity => await Content.FadeTo(opacity);
        }

        public void OnNewData(DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramDashboardResponse data)
        {
            // TreatmentPlanSummary feeds both this card and the suitability card below.
            MyMedicationCard.SetTreatment(data.Dashboard.TreatmentPlanSummary);
            MyMeasurementsCard.SetMeasurements(data.Dashboard.MeasurementsSnapshot);
            MyProgramPlanCard.SetNextAction(data.Dashboard.ProgramMetadata, data.Dashboard.CurrentContentSummary);
            MyProgramSuitabilityCard.SetSuitability(data.Dashboard.TreatmentPlanSummary);
            MyTimeTravelCard.SetTimeTravel(data.Dashboard.Timing);
            // When a flag with this identifier is present, the page is dimmed to 0.66 opacity and
            // stops taking touches; nothing in this method restores it when later data lacks the
            // flag.
            if (data.Dashboard.Flags.FirstOrDefault(x => x.Identifier == "conflicting_weight_program_invitation") is {})
            {
                Content.InputTransparent = true;
                Content.FadeTo(0.66);  
            }
        }

        /// <summary>
        /// Main content is the scroll view inside the RefreshView, not the RefreshView itself.
        /// </summary>
        View IScreenStateView<DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramDashboardResponse>.MainContent => MainScrollView;

        View IScreenStateView<DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramDashboardResponse>.ErrorContent => ErrorView;

        ActivityIndicator IScreenStateView<DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramDashboardResponse>.LoadingContent => LoadingView;
    }
    
    [ReloadParameter("InstanceId", "IQQAxzVsEw4")]
    public class FadingHealthProgramDashboardPage : HealthProgramDashboardPage
    {
        public FadingHealthProgramDashboardPage(HealthProgramDashboardViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
        }
    }
}
