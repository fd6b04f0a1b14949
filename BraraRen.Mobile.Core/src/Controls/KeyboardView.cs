/*
 * A Grid that adds one bindable bool, Elevated, bound one-way from its source; nothing in this
 * class reads it, so any effect comes from bindings or styles that use it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BraraRen.Mobile.Core.Controls {
    public class KeyboardView : Grid, INotifyPropertyChanged {
        public static readonly BindableProperty ElevatedProperty
            = BindableProperty.Create(nameof(Elevated), typeof(bool), typeof(KeyboardView), null, BindingMode.OneWay);

        public bool Elevated
        {
            set { SetValue(ElevatedProperty, value); }
            get { return (bool)GetValue(ElevatedProperty); }
        }
    }
}
