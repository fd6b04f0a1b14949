/*
 * Fluent helpers that attach the community toolkit's TouchEffect to a view. Each enables native
 * press animation, sets a command built from the given command or delegate, and returns the same
 * view for chaining.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using ReactiveUI;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Extensions
{
	public static class TouchEffectExtensions
	{
		public static TView WithNativeTouchEffect<TView>(this TView view, ICommand command) where TView : View
		{
			TouchEffect.SetNativeAnimation(view, true);
			TouchEffect.SetCommand(view, command);

			return view;
		}

		public static TView WithNativeTouchEffect<TView>(this TView view, Action action) where TView : View
		{
			TouchEffect.SetNativeAnimation(view, true);
			// Synchronous actions are wrapped in a Prism DelegateCommand, and async ones below in
			// an AsyncCommand.
			TouchEffect.SetCommand(view, new DelegateCommand(action));

			return view;
		}

		public static TView WithNativeTouchEffect<TView>(this TView view, Func<Task> action) where TView : View
		{
			TouchEffect.SetNativeAnimation(view, true);
			TouchEffect.SetCommand(view, new MvvmHelpers.Commands.AsyncCommand(action));

			return view;
		}

		public static TView WithNativeTouchEffect<TView>(this TView view, Func<TView, Task> action) where TView : View
		{
			TouchEffect.SetNativeAnimation(view, true);
			// The delegate receives the view it was attached to.
			TouchEffect.SetCommand(view, new MvvmHelpers.Commands.AsyncCommand(() => action(view)));

			return view;
		}

		public static TView WithNativeTouchEffect<TView, TParameter>(this TView view, ReactiveCommand<TParameter, System.Reactive.Unit> command) where TView : View
		{
			TouchEffect.SetNativeAnimation(view, true);
			// On tap, emits the view's BindingContext if it is a TParameter, or default otherwise.
			// The value is emitted on the main-thread scheduler and fed into the reactive command.
			TouchEffect.SetCommand(view,
				new DelegateCommand(() => Observable.Return(view.BindingContext is TParameter parameter ? parameter : default, RxApp.MainThreadScheduler).InvokeCommand(command)));

			return view;
		}
	}
}
