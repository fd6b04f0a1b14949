/*
 * Base page for the app's Xamarin.Forms screens. It caches safe-area insets and page width in
 * static fields backed by secure storage, tracks navigation, refreshes the status bar when the
 * page appears, and re-runs a view model's fetch command on every appearance after the first. The
 * generic subclass binds a typed view model, ties its UserInteractionDisabled flag to
 * InputTransparent, and disposes the view model's disposables when the binding context is cleared
 * or on Destroy. After a short delay on each appearance it records the current insets and width.
 * Tabbed and untabbed insets are kept in separate slots, and IsInsideTabPage picks which slot
 * applies.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Markers;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Core.StatusBar;
using BraraRen.Mobile.Core.Style;
using Prism;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Essentials.Implementation;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace BraraRen.Mobile.Core.Screens.Abstractions.Page;

public abstract partial class BasePage : ContentPage, INavigationAware, INavigatedAware
{
    /// <summary>
    /// Storage keys; nameof makes each key the same text as its constant's name, so renaming a
    /// constant changes the key that is stored and read.
    /// </summary>
    private const string PageInsetsTabbed = nameof(PageInsetsTabbed);
    private const string PageInsets = nameof(PageInsets);
    private const string PageWidth = nameof(PageWidth);
    /// <summary>
    /// Caches shared by all pages; they stay null until set in this process, and until then the
    /// getters read secure storage instead.
    /// </summary>
    private static Thickness? _lastKnownSafeAreaInsetsNotTabbed;
    private static Thickness? _lastKnownSafeAreaInsetsTabbed;
    private static double? _lastKnownWidth;
    /// <summary>
    /// Cleared at the end of the first OnAppearing, so it is true only during that first call.
    /// </summary>
    private bool firstAppearance = true;

    public static SynchronizationContext MainThread { get; set; }

    protected virtual bool PreventStatusBarColourOnFirstOnAppearing => false;

    protected virtual bool ExpectedPresentationIsTabbedHint => false;

    public static Thickness LastKnownSafeAreaInsetsNotTabbed
    {
        // Prefers the in-memory value, then the stored one; with neither, the getter returns the
        // default Thickness.
        get => _lastKnownSafeAreaInsetsNotTabbed ??
               _ss.Value.GetOrDefaultSync<Thickness?>(PageInsets).GetValueOrDefault();
        set
        {
            // The storage write is not awaited, so later reads in this process see the in-memory
            // field rather than waiting for storage.
            _ss.Value.Set(PageInsets, value).FireAndForgetSafeAsync();
            _lastKnownSafeAreaInsetsNotTabbed = value;
        }
    }

    public static Thickness LastKnownSafeAreaInsetTabbed
    {
        get => _lastKnownSafeAreaInsetsTabbed ??
               _ss.Value.GetOrDefaultSync<Thickness?>(PageInsetsTabbed).GetValueOrDefault();
        set
        {
            _ss.Value.Set(PageInsetsTabbed, value).FireAndForgetSafeAsync();
            _lastKnownSafeAreaInsetsTabbed = value;
        }
    }

    /// <summary>
    /// Larger of the two cached top insets, e.g. a tabbed top of 20 and an untabbed top of 47 give
    /// 47.
    /// </summary>
    public static double LastKnownSafeAreaTopInset =>
        Math.Max(LastKnownSafeAreaInsetTabbed.Top, LastKnownSafeAreaInsetsNotTabbed.Top);

    private static Lazy<SecureStorageImplementation> _ss =
        new Lazy<SecureStorageImplementation>(() => new SecureStorageImplementation());

    public Thickness LastKnownSafeAreaInsets
    {
        // Picks the slot from where the page sits at this moment, so the same page can read
        // different values before and after it is placed in a TabbedPage.
        get => IsInsideTabPage() ? LastKnownSafeAreaInsetTabbed : LastKnownSafeAreaInsetsNotTabbed;
        set
        {
            if (IsInsideTabPage())
                LastKnownSafeAreaInsetTabbed = value;
            else
                LastKnownSafeAreaInsetsNotTabbed = value;
        }
    }

    public static double LastKnownWidth
    {
        get => _lastKnownWidth ?? _ss.Value.GetOrDefaultSync<double?>(PageWidth).GetValueOrDefault();
        set
        {
            _ss.Value.Set(PageWidth, value).FireAndForgetSafeAsync();
            _lastKnownWidth = value;
        }
    }

    public bool NavigatedAway { get; set; }

    /// <summary>
    /// On navigated From - set NavigatedAway to true by default.
    /// </summary>
    /// <param name="parameters"></param>
    public virtual void OnNavigatedFrom(INavigationParameters parameters)
    {
        NavigatedAway = true;
    }

    /// <summary>
    /// On Navigated to - set NavigatedAway to false by default.
    /// </summary>
    /// <param name="parameters"></param>
    public virtual void OnNavigatedTo(INavigationParameters parameters)
    {
        NavigatedAway = false;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Skipped only when this is the first appearance and the subclass asks to prevent it; any
        // exception from resolving or setting the status bar is swallowed.
        if (!firstAppearance || !PreventStatusBarColourOnFirstOnAppearing)
            try
            {
                UpdateStatusBar();
            }
            catch (Exception)
            {
                // ignored
            }

        // Fetch on subsequent appearances, but not the first one.
        if (!firstAppearance && BindingContext is IRefreshOnSubsequentAppearances cxt && cxt.FetchCommand is not null)
            Observable.Return(Unit.Default).InvokeCommand(cxt.FetchCommand);

        // Set after both checks so that each of them still sees the first appearance as first.
        firstAppearance = false;
    }

    public void UpdateStatusBar()
    {
        // Resolves the service from the Prism container on every call.
        var statusBar = PrismApplicationBase.Current.Container.Resolve<IStatusBarService>();
        statusBar.SetStatusBarColor(StatusBarColor);
    }

    public bool IsInsideTabPage()
    {
        // The hint overrides the parent walk, so a subclass returning true is treated as tabbed
        // even when it has no parent.
        if (ExpectedPresentationIsTabbedHint) return true;
        if (Parent == null) return false;
        // Walks every ancestor, so a TabbedPage anywhere above this page counts, not just the
        // direct parent.
        for (var element = Parent; element != null; element = element.Parent)
            if (element is Xamarin.Forms.TabbedPage)
                return true;

        return false;
    }

    protected void SetiOSModalPresentationStyle(UIModalPresentationStyle presentationStyle)
    {
        this.On<iOS>().SetModalPresentationStyle(presentationStyle);
    }
}

/// <summary>
/// Typed page whose view model is the BindingContext itself, so ViewModel and BindingContext always
/// agree.
/// </summary>
public abstract class BasePage<TViewModel> : BasePage,
    IViewFor<TViewModel>,
    IViewFor,
    IActivatableView,
    IHaveViewModel,
    IDestructible
    where TViewModel : class, IViewModel
{
    /// <summary>
    /// Previous binding context, kept so it can be disposed once the context is cleared; it is null
    /// if that context was not a ViewModelBase.
    /// </summary>
    private ViewModelBase lastViewModel;
    protected IStyles Styles { get; }
    protected IAppColourSet AppColors => Styles.AppColours;
    protected bool ShouldRemoveBottomPadding { get; set; }
    protected virtual bool ShouldUpdateLastKnownSafeAreaInsets => true;
    public bool IsAndroid => Device.RuntimePlatform == Device.Android;

    public BasePage(TViewModel viewModel, IStyles styles)
    {
        Styles = styles;
        Style = Styles?.BasePage;
        Resources = Styles?.Implicit;
        BackgroundColor = Styles.AppColours.BackgroundColour;

        // Hides the navigation bar and turns off iOS safe-area padding; the insets are instead
        // read and cached in OnAppearing.
        Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

        On<iOS>().SetUseSafeArea(false);

        BindingContext = viewModel;
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // Disposal happens only when the new context is null, so swapping one view model for
        // another does not dispose the old one.
        if (lastViewModel != BindingContext && BindingContext == null) DisposeAll(lastViewModel);

        lastViewModel = BindingContext as ViewModelBase;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // Hands this page to a page-aware navigation service each time the page appears.
        if (ViewModel is IHaveNavigationService hasNavigationService)
            if (hasNavigationService.NavigationService is IPageAware pageAware)
                pageAware.Page = this;

        if (ShouldRemoveBottomPadding) RemoveBottomPadding();

        // Disable user input while the view model disables user interaction.
        ViewModel?.WhenAnyValue(x => x.UserInteractionDisabled)
            .Subscribe(x => InputTransparent = x)
            .DisposeWith(Disposables);

        // Add this so that the safe area insets are allowed to "settle" on the value we need. iOS subscribes to orientation
        // changes and sometimes gets this wrong.
        await Task.Delay(TimeSpan.FromSeconds(0.25));

        // Runs after the delay, so the cached insets and width reflect the settled layout; a
        // subclass can return false to leave the cache unchanged.
        if (ShouldUpdateLastKnownSafeAreaInsets) SetCachedDimensionValues();
    }

    private void SetCachedDimensionValues()
    {
        // On iOS the real safe-area insets are stored; on every other platform a fixed Thickness
        // is stored instead.
        LastKnownSafeAreaInsets = Device.RuntimePlatform == Device.iOS
            ? this.On<iOS>().SafeAreaInsets()
            : new Thickness(44, 0, 0, 20);

        // Width is the page's laid-out width at this moment.
        LastKnownWidth = Width;
    }

    protected void RemoveBottomPadding()
    {
        // Only the bottom padding changes: it becomes zero, while the left, top and right padding
        // keep their values.
        var insets = On<iOS>().SafeAreaInsets();
        On<iOS>().SetUseSafeArea(false);
        insets.Bottom = 0;
        Padding = new Thickness(Padding.Left, Padding.Top, Padding.Right, insets.Bottom);
    }

    public TViewModel ViewModel
    {
        // Direct cast, so a binding context of any other type throws here.
        get => (TViewModel)BindingContext;
        set => BindingContext = value;
    }

    IViewModel IHaveViewModel.ViewModel => ViewModel;

    [System.Text.Json.Serialization.JsonIgnore]
    public CompositeDisposable Disposables => (ViewModel as IViewModel)?.Disposables ?? new CompositeDisposable();

    /// <summary>
    /// Exceptions from disposal are swallowed so that teardown continues.
    /// </summary>
    public virtual void DisposeAll(IViewModel lastViewModel)
    {
        try
        {
            lastViewModel?.Disposables?.Dispose();
        }
        catch (Exception e)
        {
            // ignored
        }
    }

    public virtual void Destroy()
    {
        try
        {
            // Disposes the current view model's disposables, which also ends the
            // UserInteractionDisabled subscriptions added in OnAppearing.
            Disposables.Dispose();
        }
        catch (Exception e)
        {
            // ignored
        }
    }

    /// <summary>
    /// Sizes a collection view to the page height minus everything in the rows above it. Example:
    /// two children above it with heights 50 and 30, no margins and RowSpacing 10 give 60 + 40 =
    /// 100, so on an 800-high page the view gets 700. Each child adds its own height and spacing,
    /// so two children sharing a row are counted twice.
    /// </summary>
    public void SetHeightWorkaroundForiOSCollectionView(View collectionView, Grid container)
    {
        var collectionRow = Grid.GetRow(collectionView);
        var heightAbove = 0d;
        var rowSpacing = container.RowSpacing;

        foreach (var child in container.Children)
            if (Grid.GetRow(child) < collectionRow)
            {
                // Each child's measure is invalidated, but the sum below uses its current Height.
                child.InvalidateMeasureNonVirtual(Xamarin.Forms.Internals.InvalidationTrigger.Undefined);
                heightAbove += child.Height + child.Margin.Top + child.Margin.Bottom + rowSpacing;
            }

        collectionView.Height(Height - heightAbove);
    }

    public double ScaledFontSize(double input)
    {
        return Styles.GetScaledFontSize(input);
    }

    object IViewFor.ViewModel
    {
        get => ViewModel;
        set => ViewModel = (TViewModel)value;
    }

    TViewModel IViewFor<TViewModel>.ViewModel
    {
        get => ViewModel;
        set => ViewModel = value;
    }
}

/// <summary>
/// Pairs a header style with an optional title that defaults to null.
/// </summary>
public record HeaderRequest(SelrefenDetailPageHeaderStyle Style, string Title = null);
