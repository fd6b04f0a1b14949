/*
 * View model for the test dialog; it only passes the lazy logger to DialogBaseViewModel.
 */
using Prism.Services;
using Serilog;
using System;

namespace BraraRen.Mobile.Core.Screens.Abstractions.Dialog.Test.Dialog;

public class TestDialogViewModel : DialogBaseViewModel
{
    public TestDialogViewModel(Lazy<ILogger> loggerFactory) : base(loggerFactory)
    {
    }
}
