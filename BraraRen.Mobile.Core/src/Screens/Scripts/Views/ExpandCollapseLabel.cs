/*
 * Shows an expand or collapse chevron for the prescription subject the label is bound to. Each
 * binding context change is pushed into a subject and paired with the view model's latest
 * collapsed set. The pair becomes a collapsed flag, repeated values are dropped, and the flag
 * picks the glyph. The subscription is disposed with the view model's Disposables, not with the
 * label.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using CustomerApi.Shared.DTO.Prescriptions;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BraraRen.Mobile.Core.Screens.Scripts.Views;

public class ExpandCollapseLabel : Label
{
    public ScriptListViewModel ViewModel { get; set; }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // CombineLatest emits nothing until this has fired at least once, so the label has no text
        // before its first binding context arrives.
        _bindingContextChanged.OnNext(BindingContext);
    }

    private readonly Subject<object> _bindingContextChanged = new();

    public ExpandCollapseLabel(ScriptListViewModel viewModel)
    {
        ViewModel = viewModel;

        var bindingContextObservable = _bindingContextChanged.CombineLatest(
                viewModel.WhenAnyValue(x => x.CollapsedCustomerIds),
                (bindingContext, collapsedIds) => (bindingContext, collapsedIds))
            .Select(x =>
            {
                if (x.bindingContext is PrescriptionSubject prescriptionSubject)
                {
                    return x.collapsedIds.Contains(prescriptionSubject);
                }

                // Null or any non-PrescriptionSubject context counts as expanded and shows
                // ChevronUp.
                return false;
            })
            .DistinctUntilChanged()
            .Subscribe(x => { Text = x ? ImageFont.ChevronDown.ToString() : ImageFont.ChevronUp.ToString(); });

        bindingContextObservable.DisposeWith(viewModel.Disposables);
    }
}
