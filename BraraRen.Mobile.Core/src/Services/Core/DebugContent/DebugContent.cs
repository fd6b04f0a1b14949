namespace BraraRen.Mobile.Core.Services.Core.DebugContent;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Services.Core.DebugContent.Views;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using Xamarin.Forms;

/// <summary>
/// Describes a product that can expose debug actions.
/// </summary>
public interface IExposeDebugActions
{
    /// <summary>
    /// Lists the debug actions this object offers to the debug menu.
    /// </summary>
    Task<List<MagicDebugActionBase>> GetDebugActions();
}

/// <summary>
/// Describes a product that can create debug content for a view / view model.
/// </summary>
public interface IDebugContentGenerator
{
    /// <summary>
    /// Generates some debug content for a viewmodel.
    /// </summary>
    /// <param name="page">The page.</param>
    /// <param name="viewModel">The view model.</param>
    /// <param name="maybeCustomMatch">An optional delegate to generate content from a view / viewmodel / property, maybe.</param>
    /// <typeparam name="TPage">The type of the page.</typeparam>
    /// <typeparam name="TViewModel">THe type of the view model.</typeparam>
    /// <returns>The content view.</returns>
    View GenerateDebugContentForViewModel<TPage, TViewModel>(
    TPage page,
    TViewModel viewModel,
    Func<TViewModel, System.Reflection.PropertyInfo, object?, View>? maybeCustomMatch = null)
    where TPage : BasePage<TViewModel>
    where TViewModel : ViewModelBase;
}
