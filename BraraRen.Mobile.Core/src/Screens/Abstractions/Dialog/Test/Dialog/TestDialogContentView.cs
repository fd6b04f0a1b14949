/*
 * A Prism dialog view for trying out dialogs: a translucent background holding a single 200-high
 * centred button bound to the view model's CloseCommand.
 */
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Style;
using Prism.Services.Dialogs;
using Prism.Services.Dialogs.Xaml;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Abstractions.Dialog.Test.Dialog;

public class TestDialogContentView : 
    BaseContentView<TestDialogViewModel>,
    IDialog
{
    public TestDialogContentView(IStyles styles, TestDialogViewModel vm) 
        : base(vm, styles)
    {
        // The app background colour at 20% opacity.
        BackgroundColor = styles.AppColours.BackgroundColour.MultiplyAlpha(0.2);

        Content = new Button
            {
                Padding = 20,
                Text = "Dialog"
            }
            .BindCommand(nameof(TestDialogViewModel.CloseCommand))
            .Height(200)
            .Center();

        // Makes the dialog 85% as wide as the area that hosts it.
        DialogLayout.SetRelativeWidthRequest(this, 0.85);
    }
}
