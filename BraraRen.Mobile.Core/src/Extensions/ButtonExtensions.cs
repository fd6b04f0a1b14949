/*
 * Turns a button bound to a ReactiveCommand into a control that shows when it is busy. The button
 * goes into a grid with a hidden spinner on top of it. Its command is replaced by a
 * DelegateCommand that disables the button, blanks its text, fades the spinner in, runs the
 * reactive command once and then restores the button. The reactive command's CanExecute stream
 * feeds a shared flag that the new command reports, so the button is still enabled only when the
 * original command allows it.
 */
using Xamarin.Forms;
using System;
using System.Threading.Tasks;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using BraraRen.Mobile.Core.Style;
using Prism.Commands;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Extensions;
using System.Reactive;
using Xamarin.CommunityToolkit.Markup;

namespace BraraRen.Mobile.Core.Extensions
{
    public static class ButtonExtensions
    {
        public static View AsyncWrapped(this Button button, bool inverseActivityIndicatorColour = false, TimeSpan? timeout = null)
        {
            var wrapper = new Grid()
                .FillVertical();
	
            // Copies the button's margin so the spinner centres over the button itself; it starts
            // invisible and ignores input.
            var activity = new ActivityIndicator {IsRunning = true, InputTransparent = true, Color = inverseActivityIndicatorColour ? Styles.Instance.AppColours.Accent : Color.White, Opacity = 0}
                .Center()
                .Margin(button.Margin);

            var asyncCommand = button.Command as ReactiveCommand<Unit,Unit>;
            var canExecute = true;
            var buttonText = button.Text;
            
#pragma warning disable 4014
            var cmd = new DelegateCommand(async () =>
            {
                // Must be called synchronously from UI thread
                button.IsEnabled = false;
                activity.FadeTo(1);
                button.Text = "";

                // Any exception from the command is swallowed, so the restore steps below still
                // run.
                try
                {
                    if (timeout != null)
                    {
                        // Whichever task finishes first ends the wait, so the spinner stops at the
                        // timeout even if the command is still running.
                        await Task.WhenAny(
                            asyncCommand.Execute().Take(1).ToTask(),
                            Task.Delay(timeout.Value)
                        );
                        canExecute = true;

                    }
                    else
                    {
                        // Take(1) makes the await finish on the command's first result.
                        await asyncCommand?.Execute().Take(1);
                    }
                }
                catch (Exception)
                {
                }

                activity.FadeTo(0);
                button.Text = buttonText;
                button.IsEnabled = canExecute;
            }, () => canExecute);

            button.Command = cmd;
#pragma warning restore 4014
            asyncCommand.CanExecute.Subscribe(x =>
            {
                canExecute = x;
                cmd.RaiseCanExecuteChanged();
            });
	
            wrapper.Children.Add(button);
            wrapper.Children.Add(activity);

            return wrapper;
        }
    }
}
