/*
 * Builds a choice dialog as a vertical stack: a title, an optional scrollable message, one button
 * per option and an optional cancel button. Each button reports its choice through the view
 * model's Done. AnimateAppearing and AnimateDisappearing cast Content to StackLayout, so they rely
 * on the constructor having set it to that layout.
 */
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Screens.Abstractions.Markers;
using BraraRen.Mobile.Core.Style;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Services.Core.Dialog.Dialogs.Choice
{
    public class ChoiceDialogContentView<TOption> : BaseContentView<ChoiceDialogViewModel<TOption>>, IAnimateTransitions
    {
        public async Task AnimateAppearing()
        {
            // The fade and slide start without being awaited, so the stagger moves on to the next
            // child at once. The before step makes each child invisible and places it (i + 1) *
            // 150 below its spot; for example, i = 2 starts 450 down.
            await (Content as StackLayout).Children.Stagger(0.033, action: (x, i) =>
            {
                x.FadeTo(1, 250, null);
                x.TranslateTo(0, 0, 250, Easing.CubicOut);
                return Task.CompletedTask;
            }, before: (x,i) => {
                x.Opacity = 0;
                x.TranslationY = (i + 1) * 150;
            });
        }

        public async Task AnimateDisappearing()
        {
            var children = (Content as StackLayout).Children;
            var targetY = children.Count;
            // Children are staggered last to first. With three children, the slide target (targetY
            // - i + 1) * 150 is 600 for i = 0 and 300 for i = 2.
            await ((Content as StackLayout).Children.Reverse().Stagger(0.033, action: (x, i)  => 
            {
                x.FadeTo(0, 100, null);
                x.TranslateTo(0, (targetY - i + 1) * 150, 250, Easing.CubicOut);
                return Task.CompletedTask;
            }));
            // The per-child animations are not awaited, so this pause gives the 250 ms slides time
            // to finish before the method returns.
            await Task.Delay(TimeSpan.FromSeconds(0.25));
        }

        public ChoiceDialogContentView(ChoiceDialogConfiguration<TOption> configuration, ChoiceDialogViewModel<TOption> viewModel, IStyles styles) : base (viewModel, styles)
        {
            var fullScreenLayout = new StackLayout().Padding(10, 40).CenterHorizontal().CenterVertical();
            fullScreenLayout.Children.Add(new Label() { 
                Text = configuration.Title, 
                FontFamily = "Semibold" 
            }.Left());
            if (configuration.Message != null)
            {
                fullScreenLayout.Children.Add(new ScrollView()
                {
                    Content = new Label()
                    {
                        Text = configuration.Message,
                        FontFamily = "Regular",
                        FontSize = 12,
                    },
                });
            }

            foreach (var option in configuration.Options)
            {
                var button = new Button();
                button.Text = configuration.TitleForOption(option);
                if (configuration.DestructiveOptions.Contains(option))
                    button.BackgroundColor = Color.Red.MultiplyAlpha(0.25);

                // Applied after the destructive tint, so a supplied colour function overrides the
                // red background for every option, destructive ones included.
                if (configuration.ColorForOption is not null)
                    button.BackgroundColor = configuration.ColorForOption(option);

                button.Command = new Command(() => ViewModel.Done(option));
                fullScreenLayout.Children.Add(button);
            }

            if (configuration.AllowCancel)
            {
                fullScreenLayout.Children.Add(new Button()
                {
                    Text = configuration.CancelText ?? "Cancel",
                    Command = new Command(() => ViewModel.Done(default(TOption)))
                });
            }

            this.Content = fullScreenLayout;
        }
    }
}
