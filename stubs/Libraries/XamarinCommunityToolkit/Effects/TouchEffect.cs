// Stand-in for Xamarin.CommunityToolkit.Effects.TouchEffect: the attached Command runs when the view is
// tapped (through a TapGestureRecognizer added to it; a button on its click); NativeAnimation is kept (no
// press animation here).
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    public static class TouchEffect
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(TouchEffect), null,
            propertyChanged: (b, o, n) => AttachTap(b));

        public static readonly BindableProperty NativeAnimationProperty = BindableProperty.CreateAttached("NativeAnimation", typeof(bool), typeof(TouchEffect), false);

        public static ICommand GetCommand(BindableObject bindable) => (ICommand)bindable.GetValue(CommandProperty);

        public static void SetCommand(BindableObject bindable, ICommand value) => bindable.SetValue(CommandProperty, value);

        public static bool GetNativeAnimation(BindableObject bindable) => (bool)bindable.GetValue(NativeAnimationProperty);

        public static void SetNativeAnimation(BindableObject bindable, bool value) => bindable.SetValue(NativeAnimationProperty, value);

        // The tap gesture added to a view, so that it is added once.
        static readonly BindableProperty TapGestureProperty = BindableProperty.CreateAttached("TapGesture", typeof(TapGestureRecognizer), typeof(TouchEffect), null);

        // Adds a tap gesture that runs the view's current command.
        static void AttachTap(BindableObject bindable)
        {
            if (bindable is not View view || view.GetValue(TapGestureProperty) != null)
                return;
            // A button takes the touch itself: the command runs on its click (the unused gesture marks it hooked).
            if (view is Button button)
            {
                view.SetValue(TapGestureProperty, new TapGestureRecognizer());
                button.Clicked += (_, _) => Run(view);
                return;
            }
            var tap = new TapGestureRecognizer
            {
                Command = new Command(() => Run(view))
            };
            view.SetValue(TapGestureProperty, tap);
            view.GestureRecognizers.Add(tap);
        }

        static void Run(View view)
        {
            var command = GetCommand(view);
            if (command?.CanExecute(null) == true)
                command.Execute(null);
        }
    }
}
