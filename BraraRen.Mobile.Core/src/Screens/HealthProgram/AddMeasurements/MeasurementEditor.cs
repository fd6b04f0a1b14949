/*
 * Shows one measurement model as a numeric entry whose text is bound to the model's StringValue,
 * and lists the model's warning descriptions under it whenever IsWarn changes. Leaving the entry
 * moves focus to the next enabled editor in the same parent layout, so a column of these editors
 * can be filled in order.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using Humanizer;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.AddMeasurements
{
    public class MeasurementEditor : ReactiveContentView<IEditMeasurementModel>
    {
        public FormEntry FormEntry;

        public MeasurementEditor()
        {
            Content = new FormEntry(false).Assign(out FormEntry);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is not IEditMeasurementModel model)
            {
                return;
            }

            FormEntry.TitleLabel.Text = model.MeasurementKind.Humanize() + " (" + model.MeasurementKind.UnitForMeasurementKind() + ")";
            FormEntry.Text = model.Value.ToString();

            FormEntry.Bind(FormEntry.TextProperty, nameof(model.StringValue));

            FormEntry.Entry.Keyboard = Keyboard.Numeric;
            FormEntry.Entry.ReturnType = ReturnType.Next;

            FormEntry.Entry.Unfocused += (_, _) => GotoNextField(this);

            // The message is rebuilt by calling Warn again rather than by reading Warnings, with
            // one description per line; the emitted flag itself is not used.
            model.WhenAnyValue(x => x.IsWarn)
                .ObserveOn(SynchronizationContext.Current!)
                .Subscribe(isValid => FormEntry.ValidationMessage = string.Join(
                    Environment.NewLine,
                    model.Warn().Select(x => x.Description)));
        }

        private void GotoNextField(View thisField)
        {
            // Example: for children A, B (disabled) and C, leaving A focuses C; leaving C finds no
            // later enabled editor, so focus is dropped.
            var nextField = ((Parent as Layout<View>)!.Children)
                .OfType<MeasurementEditor>().SkipWhile(x =>
                    x != thisField)
                .Skip(1)
                .FirstOrDefault(x => x.IsEnabled);

            if (nextField != null && nextField != thisField)
            {
                nextField.FormEntry.Entry.Focus();
            }
            else
            {
                Unfocus();
                FormEntry.Entry.Unfocus();
            }
        }
    }
}
