/*
 * Builds a playground page that previews one demo control at a time. The page has a header at the
 * top, the control in the middle and a horizontal strip of configuration titles below it. On
 * appearing it gets the list from the overridable GetConfigurations, binds it to the strip and
 * shows the first entry. Picking a title runs SetContentConfigurationInternal, which marks the
 * selection, fills the header text, stops the demo animations still running and builds the new
 * control. It then hands that control to SetContentConfiguration to be faded in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Controls.Header;
using BraraRen.Mobile.Core.Helpers.Selectable;
using BraraRen.Mobile.Core.Playground.Controls.Models;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Core.DebugContent;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Playground.Controls;

[HideFromGoto]
public class ControlHostPage : BasePage<ControlHostViewModel>
{
    public ContentView ControlView;
    public ContentView ConfigurationView;
    public CollectionView ConfigurationCollectionView;
    public SelrefenDebugHeaderGrid Header;
    
    public View SelectedControl;

    /// <summary>
    /// Names of the looping animations that GetDemoContent commits on this page, so they can be
    /// aborted when another configuration is chosen.
    /// </summary>
    private readonly List<string> _demoAnimationNames = new List<string>();
    
    public ControlHostPage(ControlHostViewModel viewModel, IStyles styles) : base(viewModel, styles)
    {
        // The rows are the header (auto), the control area (star, takes the remaining height), the
        // 50-high title strip, and a white spacer as tall as the bottom safe-area inset known at
        // construction. Children with no Row call land in row 0, so the white box, corner grid and
        // header overlap there. Each title's tap handler reads the Selectable wrapper from the
        // tapped label's BindingContext and passes its Item on.
        Content = new Grid
        {
            RowSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition {Height = GridLength.Auto},
                new RowDefinition {Height = GridLength.Star},
                new RowDefinition {Height = GridLength.Auto},
                new RowDefinition {Height = LastKnownSafeAreaInsets.Bottom}
            },
            Children =
            {
                new BoxView {BackgroundColor = Color.White}
                    .FillExpand(),
                new SelrefenImageCornerGrid(),
                new SelrefenDebugHeaderGrid()
                    .Margins(top: LastKnownSafeAreaInsets.Top)
                    .Assign(out Header),
                new ContentView
                    {
                        Content = new Label {Text = "select"}
                    }
                    .Row(1)
                    .FillExpand()
                    .Assign(out ControlView),
                new ContentView()
                {
                    Padding = new(20, 20, 20, 0),
                    BackgroundColor = Color.White,
                    Content = new CollectionView()
                    {
                        ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
                        {
                            SnapPointsType = SnapPointsType.None
                        },
                        ItemTemplate = new DataTemplate(() => new Frame
                        {
                            Content = new Label
                                {
                                    Padding = 4
                                }
                                .Bind("Item.Title")
                                .Margins(left: 20, right: 20)
                                .TapGesture(gr => gr.Tapped += (_, _) =>
                                    SetContentConfigurationInternal(
                                        ((Selectable<ControlConfigurationDefinition>) (
                                            (BindableObject) ((Element) gr).Parent).BindingContext).Item))
                                .Bind(VisualElement.BackgroundColorProperty, path: "Selected", mode: BindingMode.OneWay,
                                    converter: new FuncConverter<bool>(x => x
                                        ? Styles.AppColours.SELREFENGrassLight
                                        : Color.Transparent))
                                .Top()
                        }.Top())
                    }
                    .Height(50)
                    .Assign(out ConfigurationCollectionView)
                }
                    .Row(2)
                    .Assign(out ConfigurationView),
                new BoxView {BackgroundColor = Color.White}
                    .Row(3)
            }
        };
    }
    
    /// <summary>
    /// Shared path for both the first selection on appearing and every tap on a title.
    /// </summary>
    private async Task SetContentConfigurationInternal(ControlConfigurationDefinition def)
    {
        // The class does not override Equals, so this compares references, and only the wrapper
        // holding this exact definition is marked selected.
        foreach (var d in ConfigurationCollectionView.ItemsSource.OfType<Selectable<ControlConfigurationDefinition>>())
        {
            d.Selected = d.Item == def;
        }
        // The definition must be one of the current items, or First throws; the chosen title is
        // scrolled to the end of the strip.
        ConfigurationCollectionView.ScrollTo(ConfigurationCollectionView.ItemsSource
            .OfType<Selectable<ControlConfigurationDefinition>>().First(x => x.Item == def),
            ScrollToPosition.End);
        Header.TitleLabel.Text = def.Title;
        Header.DescriptionLabel.Text = def.Description;
        // Aborting and clearing must happen before GetControl runs, because GetDemoContent adds
        // the names of the new animations to this list.
        foreach (var name in _demoAnimationNames)
            this.AbortAnimation(name);
        _demoAnimationNames.Clear();
        // The factory is invoked on every selection, so each pick builds a fresh control instead
        // of reusing an old one.
        SelectedControl = def.GetControl.Invoke();
        await SetContentConfiguration(def, SelectedControl);
    }

    protected virtual async Task SetContentConfiguration(ControlConfigurationDefinition def, View control)
    {
        // Fades the old content out over 50 ms, or skips straight on when the view is empty; the
        // new control then starts invisible and fades in over 50 ms.
        await (ControlView.Content?.FadeTo(0, 50) ?? Task.CompletedTask);
        ControlView.Content = control;
        ControlView.Content.Opacity = 0;
        await ControlView.Content.FadeTo(1, 50);
    }

    public virtual List<ControlConfigurationDefinition> GetConfigurations()
    {
        return new List<ControlConfigurationDefinition>()
        {
            new ControlConfigurationDefinition()
            {
                Title = "Light",
                Description = "It's boxes",
                GetControl = () => GetDemoContent(Styles.AppColours.SELREFENGrassLight,Styles.AppColours.SELREFENRedLight,Styles.AppColours.SELREFENSunLight).Center()
            },
            new ControlConfigurationDefinition()
            {
                Title = "Dark",
                Description = "It's dark boxes",
                GetControl = () => GetDemoContent(Styles.AppColours.SELREFENGrass,Styles.AppColours.SELREFENRed,Styles.AppColours.SELREFENSun).Center()
            },
            new ControlConfigurationDefinition()
            {
                Title = "header",
                Description = "it's a header",
                GetControl = () =>
                {
                    return new SelrefenHeaderGrid()
                    {
                        BackgroundColor = Color.White
                    }.CenterVertical().FillExpandHorizontal();
                }
            }
        };
    }

    /// <summary>
    /// Rebinds the strip from GetConfigurations each time the page appears.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        var list = GetConfigurations();
        ConfigurationCollectionView.ItemsSource = Selectable.FromItems(list);
        // With no configurations the placeholder "select" label stays in the control area.
        if (!list.Any())
            return;
        SetContentConfigurationInternal(list.First());
    }
    
    /// <summary>
    /// Adds one 200-unit box per colour to a grid with no rows or columns, so all boxes share one
    /// cell and later colours are drawn on top.
    /// </summary>
    public View GetDemoContent(params Color[] colors)
    {
        //spins in round

        var size = 2500;
        var size2 = 1250;
        
        var g = new Grid();
        foreach (var c in colors)
        {
            //spin a circle that turns to a square that's filled with a color.

            var boxSize = 200;
            
            var box = new BoxView {BackgroundColor = c}.Size(boxSize);

            var rotation = new Animation(x =>
            {
                box.Rotation = x;
            }, 0, 360);
            
            // Each animation gets a unique name, so boxes never cancel each other. Returning true
            // repeats it until it is aborted when the next configuration is picked.
            var rotationName = Guid.NewGuid().ToString();
            _demoAnimationNames.Add(rotationName);
            // Ticks every 8 ms, and one full 0 to 360 degree turn takes 20000 ms.
            rotation.Commit(this, rotationName, 8, 20000, null, null, () => true);

            var corners = new Animation(x =>
            {
                // The corner radius climbs to 40 and falls back to 0 over one sweep; for example x
                // = 30 gives 30, and x = 60 gives 80 - 60 = 20.
                box.CornerRadius = x > 40 ? 80 - x : x;
            }, 0, 80);
            
            var cornersName = Guid.NewGuid().ToString();
            _demoAnimationNames.Add(cornersName);
            // A full corner pulse takes 5000 ms, so corners round and square up four times per
            // rotation.
            corners.Commit(this, cornersName, 8, 5000, null, null, () => true);

            g.Children.Add(box);

            size = (int) (size * 1.5);
            size2 = (int) (size2 * 1.5);
        }

        return g;
    }
}
