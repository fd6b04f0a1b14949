/*
 * Reuses the weight onboarding flow page unchanged, passing its view model and styles straight to
 * the base constructor.
 */
using BraraRen.Mobile.Core.Style;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.Weight.Onboarding
{
    public class WeightOnboardingFlowDonePage : WeightOnboardingFlowPage
    {
        public WeightOnboardingFlowDonePage(WeightOnboardingFlowViewModel viewModel, IStyles styles) 
            : base(viewModel, styles)
        {
        }
    }
}
