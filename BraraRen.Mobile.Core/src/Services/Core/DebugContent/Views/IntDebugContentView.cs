/*
 * Renders an int view-model property as an Entry with a numeric keyboard, bound by the property's
 * name.
 */
using BraraRen.Mobile.Core.Extensions;
using System.Reflection;
using Xamarin.CommunityToolkit.Markup;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Services.Core.DebugContent.Views;

public class IntDebugContentView : TypeContentView<int>
{
    public override View TypeViewFor(View view, ViewModelBase vm, PropertyInfo pi, int val)
    {
        // The placeholder is the property name passed through ToHumanString, and the binding path
        // is the raw name.
        return new Entry
        {
            Keyboard = Keyboard.Numeric,
            Placeholder = pi.Name.ToHumanString()
        }
        .Bind(pi.Name);
    }
}
