/*
 * Typed base for content views whose BindingContext is their view model. It exposes that view
 * model through both ReactiveUI IViewFor interfaces. Whenever BindingContext changes to something
 * that is not a TViewModel, including null, the view restores the last valid one. As a result, an
 * inherited or cleared context does not replace the assigned view model once one has been seen.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Serilog;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Abstractions.ContentView;

public abstract class BaseContentView<TViewModel> : BaseContentView, IViewFor<TViewModel>
    where TViewModel : class
{

    public TViewModel ViewModel
    {
        get => (TViewModel)BindingContext;
        set => BindingContext = value;
    }

    /// <summary>
    /// Holds the most recent BindingContext that was a TViewModel; it stays null until the first
    /// one arrives.
    /// </summary>
    TViewModel _lastValidBindingContext;

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        
        if (BindingContext is TViewModel vm)
        {
            _lastValidBindingContext = vm;
        }
        else
        {
            // Resetting BindingContext re-enters this method; when a view model has been stored,
            // the second pass takes the branch above.
            BindingContext = _lastValidBindingContext;
        }
    }

    protected BaseContentView(TViewModel viewModel, IStyles styles) : base(styles)
    {
        // A null view model leaves BindingContext unset here, so the view keeps whatever context
        // it otherwise gets.
        if (viewModel != null)
            BindingContext = viewModel;
    }
    
    object IViewFor.ViewModel
    {
        get => ViewModel;
        // The explicit cast throws for a non-null value that is not a TViewModel; null passes
        // through.
        set => ViewModel = (TViewModel)value;
    }

    TViewModel IViewFor<TViewModel>.ViewModel
    {
        get => ViewModel;
        set => ViewModel = value;
    }
    
    /// <summary>
    /// Every occurrence of "ContentView" is removed from the type name before it is humanised, so
    /// "OrderContentView" becomes "Order" before ToHumanString.
    /// </summary>
    public string FriendlyNameForType => GetType().Name.Replace("ContentView", "").ToHumanString();
}
