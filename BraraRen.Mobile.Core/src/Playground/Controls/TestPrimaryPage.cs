using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Startup;
using BraraRen.Mobile.Core.Style;

namespace BraraRen.Mobile.Core.Playground.Controls;

/// <summary>
/// Hosts SelrefenPrimaryPage with FirstLaunchViewModel. By default it assumes presentation inside a
/// tab controller.
/// </summary>
public class TestPrimaryPage : SelrefenPrimaryPage<FirstLaunchViewModel>
{
    public TestPrimaryPage(FirstLaunchViewModel viewModel, IStyles styles, bool presentedInTabController = true) : base(viewModel, styles, presentedInTabController)
    {
    }
}
