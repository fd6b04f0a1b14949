namespace BraraRen.Mobile.Core.Services.Core.DebugContent.Views;

using System.Reflection;
using Xamarin.Forms;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;

/// <summary>
/// Describes how to generate a type-specific view for debug content detail.
/// </summary>
public interface IDebugContentView
{
    /// <summary>
    /// Returns a type-specific debug content view.
    /// </summary>
    /// <param name="v">The row container.</param>
    /// <param name="vm">The view model.</param>
    /// <param name="pi">The property info.</param>
    /// <param name="val">The value.</param>
    /// <returns>The debug content.</returns>
    View ViewFor(View v, ViewModelBase vm, PropertyInfo pi, object? val);
}
