/*
 * Base for per-type debug editors. ViewFor returns null unless the property's declared type is
 * exactly T; otherwise it casts the value and delegates to TypeViewFor.
 */
using System.Reflection;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Services.Core.DebugContent.Views;

public abstract class TypeContentView<T> : IDebugContentView
{
    public View? ViewFor(View? v, ViewModelBase vm, PropertyInfo pi, object? val)
    {
        // The match is exact, so an int? property does not match TypeContentView<int>.
        return pi.PropertyType == typeof(T) ? TypeViewFor(v, vm, pi, (T)val) : null;
    }

    public abstract View TypeViewFor(
        View view,
        ViewModelBase vm,
        PropertyInfo pi,
        T val
    );
}
