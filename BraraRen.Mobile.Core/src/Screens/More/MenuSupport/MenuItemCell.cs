/*
 * Renders one menu row as a reactive view over MenuItemModel, with an icon, a title, a subtitle
 * and a trailing chevron or switch laid out in a four-column grid. The constructor builds the
 * layout before registering subscriptions, because the activation handlers read MainGrid, which
 * SetContent assigns. While the view is active, the model's IsEnabled recolours labels and its
 * Command becomes the tap action through TouchEffect. When the binding context becomes a toggle
 * model, the chevron is replaced by a switch bound one way.
 */
using System;
using System.Linq;
using System.Threading;
using MvvmHelpers.Commands;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using Prism;
using Prism.Ioc;
using System.Reactive.Linq;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Style;

namespace BraraRen.Mobile.Core.Screens.More.MenuSupport;

public class MenuItemCell : ReactiveContentView<MenuItemModel>
{
    public Label DisclosureLabel;
    /// <summary>
    /// Assigned in SetContent. The IsEnabled handler walks only this grid's direct Label children,
    /// so the chevron label inside the nested grid is never recoloured.
    /// </summary>
    Grid MainGrid;
    Switch Switch;

    public MenuItemCell()
    {
        BackgroundColor = Color.White;

        this.Paddings(left: 10, top: 10, right: 20, bottom: 10);

        SetContent();
        SetBindings();
    }

    private void SetBindings()
    {
        this.WhenActivated(ds =>
        {
            // SynchronizationContext.Current is read when the activation block runs, so colour
            // changes are posted back to that context.
            this.WhenAnyValue(x => x.ViewModel.IsEnabled)
        .ObserveOn(SynchronizationContext.Current)
        .Subscribe(x =>
        {
            foreach (var label in MainGrid.Children.OfType<Label>())
            {
                // Only labels whose colour is already Primary or GreyWeb are changed, so the
                // Accent subtitle keeps its colour. For example, IsEnabled false turns a Primary
                // label GreyWeb, and true turns it back to Primary.
                if (label.TextColor == Styles.Instance.AppColours.Primary ||
                    label.TextColor == Styles.Instance.AppColours.GreyWeb)
                {
                    label.TextColor = x ? Styles.Instance.AppColours.Primary : Styles.Instance.AppColours.GreyWeb;
                }
            }
        });

            this.WhenAnyValue(x => x.ViewModel.Command)
                .Subscribe(x =>
                {
                    // A non-null command replaces any earlier tap command, because the
                    // subscription fires again each time Command changes.
                    if (x != null)
                    {
                        TouchEffect.SetCommand(this, x);
                        TouchEffect.SetNativeAnimation(this, true);
                    }
                    else
                    {
                        // With no command the row still reacts to taps. It shows a fixed alert
                        // through a dialog service that is resolved from the Prism container on
                        // each tap.
                        TouchEffect.SetCommand(this, new AsyncCommand(async () =>
                        {
                            await Prism.PrismApplicationBase.Current.Container.Resolve<IMobileDialogService>().DisplayNativeAlertAsync("No messages", "When you receive a message from your pharmacy, it will be available here.", "Ok");
                        }));
                        TouchEffect.SetNativeAnimation(this, true);
                    }
                });
        });
    }

    private void SetContent()
    {
        // The BoxView shares column 0 with the icon, so that Auto column is at least 30 wide even
        // when Icon is empty. The Star column gives the title whatever width is left.
        var grid = new Grid
        {
            RowDefinitions = Rows.Define(30),
            ColumnDefinitions = Columns.Define(Auto, Star, Auto, Auto),
            Children =
            {
                new Label { FontFamily = "fa6-regular", FontSize = 16, TranslationY = 0 }
                    .CenterVertical()
                    .CenterHorizontal()
                    .TextCenterVertical()
                    .TextCenterHorizontal()
                    .Column(0)
                    .Bind(Label.TextProperty, nameof(MenuItemModel.Icon)),
                new BoxView()
                    .Width(30)
                    .Column(0),
                new Label { FontSize = 18, FontFamily = "Semibold" }
                    .CenterVertical()
                    .TextCenterVertical()
                    .Left()
                    .TextLeft()
                    .Column(1)
                    .Bind(Label.TextProperty, nameof(MenuItemModel.Title)),
                new Label { FontSize = 14, FontFamily = "Semibold", TextColor = Styles.Instance.AppColours.Accent }
                    .CenterVertical()
                    .TextCenterVertical()
                    .Left()
                    .TextLeft()
                    .Paddings(right: 8)
                    .Column(2)
                    .Bind(Label.TextProperty, nameof(MenuItemModel.Subtitle)),
                new Grid
                {
                    Children =
                    {
                        new Label{ Text = "chevron-right", FontFamily = "fa6-solid", TranslationY = -2, FontSize = 16 }
                            .Assign(out DisclosureLabel)
                            .CenterVertical()
                            .TextCenterVertical()
                            .Right()
                            .TextRight(),
                        new Switch { TranslationX = 6, IsVisible = false, InputTransparent = true }
                            .Assign(out Switch)
                            .CenterVertical()
                            .Right()
                    }
                }
                    .Column(3)
                    .CenterVertical()
            }
        }.Assign(out MainGrid);

        Content = grid;
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // Runs on every binding context change. Only toggle models reconfigure the row, and other
        // models leave the current layout as it is.
        if(ViewModel is ToggleMenuItemViewModel { } toggleMenuItemViewModel)
        {
            SetToggleBinding(toggleMenuItemViewModel.BindTo, toggleMenuItemViewModel.AncestorType);
        }
    }

    /// <summary>
    /// Shows the switch in place of the chevron. The binding is one-way and its source is the
    /// binding context of the first ancestor of ancestorType, so the switch only reflects the value
    /// at bindTo on that ancestor. Changing it must go through the row command.
    /// </summary>
    public MenuItemCell SetToggleBinding(string bindTo, Type ancestorType)
    {
        DisclosureLabel.IsVisible = false;
        Switch.IsVisible = true;
        // Ancestor level 1 picks the nearest ancestor of ancestorType. Because the switch is
        // InputTransparent, taps on it reach the row's TouchEffect command instead of flipping it
        // directly.
        Switch.Bind(Switch.IsToggledProperty, bindTo, BindingMode.OneWay,
            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, ancestorType, 1));
        // Returns the cell so the call can be chained while the row is being built.
        return this;
    }
}
