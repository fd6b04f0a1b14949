/*
 * View model for the content-presenting page with no behaviour of its own; it only passes the lazy
 * logger and navigation service to ViewModelBase.
 */
using System;
using Prism.Navigation;
using Serilog;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;

namespace BraraRen.Mobile.Core.Screens.Abstractions.ContentPresentingPage;

public class ContentPresentingViewModel : ViewModelBase
{
    public ContentPresentingViewModel(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory) 
        : base(loggerFactory, navigationServiceFactory)
    {
    }
}
