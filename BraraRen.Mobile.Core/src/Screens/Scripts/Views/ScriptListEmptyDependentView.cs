/*
 * Shows a fixed message that a dependant has no active scripts, and hides it whenever the subject
 * bound to this view is in the view model's collapsed set. Binding-context changes are pushed into
 * a subject and combined with the collapsed ids to drive IsVisible.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using CustomerApi.Shared.DTO.Prescriptions;
using ReactiveUI;
using ReactiveUI.XamForms;
using Refit;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Scripts.Views
{
    public class ScriptListEmptyDependentView : ContentView
    {
        public ScriptListViewModel ViewModel { get; set; }
        
        /// <summary>
        /// Turns BindingContext changes into a stream, because the visibility rule needs the latest
        /// context alongside the latest collapsed ids.
        /// </summary>
        private readonly Subject<object> _bindingContextChanged = new();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Fires on every context change, including changes to null.
            _bindingContextChanged.OnNext(BindingContext);
        }

        public ScriptListEmptyDependentView(ScriptListViewModel viewModel)
        {
            // The top padding of -5 pulls the message 5 units up toward whatever sits above it.
            Padding = new Thickness(16, -5, 16, 25);
            Content = new Label
            {
                FontSize = 16,
                Text = "Your dependant doesn't currently have any active scripts on file."
            };

            ViewModel = viewModel;

            // CombineLatest emits nothing until the context has been set at least once; after
            // that, a PrescriptionSubject contained in CollapsedCustomerIds hides the view, and
            // any other context shows it. DistinctUntilChanged skips repeat writes, and the
            // subscription is disposed with the view model.
            _bindingContextChanged
                .CombineLatest(viewModel.WhenAnyValue(x => x.CollapsedCustomerIds),
                    (bindingContext, collapsedIds) => (bindingContext, collapsedIds))
                .Select(x =>
                    x.bindingContext is PrescriptionSubject bindingSubject && x.collapsedIds.Contains(bindingSubject))
                .DistinctUntilChanged()
                .Subscribe(x => IsVisible = !x)
                .DisposeWith(ViewModel.Disposables);
        }
    }
}
