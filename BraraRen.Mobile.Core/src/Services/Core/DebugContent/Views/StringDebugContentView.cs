/*
 * Gives string view-model properties a plain Entry bound by property name, with no placeholder or
 * keyboard setting.
 */
using System.Reflection;
using Xamarin.CommunityToolkit.Markup;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Services.Core.DebugContent.Views;

public class StringDebugContentView : TypeContentView<string>
{
    public override View TypeViewFor(
        View view,
        ViewModelBase vm,
        PropertyInfo pi,
        string val
    ) => new Entry().Bind(pi.Name);
}
