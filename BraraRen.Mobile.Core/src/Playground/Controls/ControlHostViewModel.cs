/*
 * View model for the control host page, holding a control name, the current control and the
 * selected configuration. Only SelectedConfiguration raises change notification, and only when the
 * value differs.
 */
using System;
using BraraRen.Mobile.Core.Playground.Controls.Models;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using Prism.Navigation;
using Serilog;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Playground.Controls;

public class ControlHostViewModel : ViewModelBase
{
    public virtual string ControlName { get; set; }
    public View CurrentControl { get; set; }

    private ControlConfigurationDefinition _selectedConfiguration;

    public ControlConfigurationDefinition SelectedConfiguration
    {
        get => _selectedConfiguration;
        set => RaiseAndSetIfChanged(ref _selectedConfiguration, value);
    }

    public ControlHostViewModel(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory) : base(
        loggerFactory, navigationServiceFactory)
    {
    }

}
