/*
 * Builds the change-PIN screen: a PIN entry view bound to the view model's nested SetPinViewModel,
 * above a "Set PIN" button that runs the view model's SetPinCommand. The page registers itself as
 * that nested view model's proceed-button state controller, so button state changes it requests
 * arrive through SetState and are applied to the button.
 */
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.SetPin;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;

namespace BraraRen.Mobile.Core.Screens.More.Security;

public class ChangePinPage : SelrefenDetailPage<ChangePinViewModel>, IExternalProceedButtonStateController
{
    Xamarin.Forms.Button ProceedButton;
    public ChangePinPage(ChangePinViewModel viewModel, IStyles styles)
        : base(viewModel, styles)
    {
        SetHeaderStyle(SelrefenDetailPageHeaderStyle.More, "Pin");

        Content = new Xamarin.Forms.StackLayout
        {
            Children =
            {
                new SetPinContentView(ViewModel.SetPinViewModel, styles),
                new Xamarin.Forms.Button
                {
                    Command = ViewModel.SetPinCommand,
                    Text = "Set PIN",
                    BackgroundColor = AppColors.GreyWeb,
                    TextColor = AppColors.GreyBlue
                }.Margin(20).Assign(out ProceedButton)
            }
        };

        // Registration comes after Content is built, so the button reference has already been
        // captured by Assign when the first state change can arrive.
        ViewModel.SetPinViewModel.ProceedButtonStateController = this;
    }

    public void SetState(SelrefenButtonState state)
    {
        // The null-conditional call makes a state request that arrives while no button is assigned
        // a no-op instead of a crash.
        ProceedButton?.SetState(state);
    }
}
