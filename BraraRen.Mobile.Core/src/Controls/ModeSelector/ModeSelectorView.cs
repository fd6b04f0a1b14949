/*
 * A horizontally scrolling row of tappable labels, one for each value of the TMode enum, that
 * switches the view model's Mode and animates the change. The constructor builds the display text
 * for each mode, then the label row, and records each label in _labelMap. A tap, or
 * EnsureSelected, runs ChangeSelectionOnTap. It recolours the labels and fades out the views
 * returned by _viewMap, calls the before hook, sets Mode, calls the after hook, and then fades
 * those views back in. Only the opacity of those views is changed here.
 */
using BraraRen.Mobile.Core.Extensions;


namespace BraraRen.Mobile.Core.Controls.ModeSelector;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Screens.Abstractions.ContentView;
using Screens.Abstractions.ViewModel;
using Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

public class ModeSelectorView<TMode, TViewModel> : BaseContentView<TViewModel>
    where TViewModel : class, IViewModel, IMode<TMode>
{
    /// <summary>
    /// The display text for each mode; by default this is the enum name passed through
    /// ToHumanString.
    /// </summary>
    private readonly Dictionary<TMode, string> _valueMap;
    private readonly Func<TMode, View> _viewMap;
    private readonly Action<TMode> _beforeModeChange;
    private readonly Action<TMode> _afterModeChange;
    /// <summary>
    /// When true, each label's text is also bound, using the mapped string as the binding path.
    /// </summary>
    private readonly bool _bindValueMap;
    /// <summary>
    /// Filled by ModeSelector during construction with one label for every enum value.
    /// </summary>
    private Dictionary<TMode, Label> _labelMap;

    public ModeSelectorView(TViewModel viewModel, Func<TMode, View> viewMap, Dictionary<TMode, string> valueMap = null,
        Action<TMode> beforeModeChange = null, Action<TMode> afterModeChange = null, bool bindValueMap = false) : base(
        viewModel, BraraRen.Mobile.Core.Style.Styles.Instance)
    {
        _bindValueMap = bindValueMap;
        _viewMap = viewMap;
        _valueMap = valueMap ?? Enum.GetValues(typeof(TMode)).OfType<TMode>()
            .ToDictionary(x => x, x => x.ToString().ToHumanString());
        _beforeModeChange = beforeModeChange;
        _afterModeChange = afterModeChange;
        Content = new ScrollView
        {
            BackgroundColor = Color.White,
            Orientation = ScrollOrientation.Horizontal,
            Content = ModeSelector(),
        };
    }

    /// <summary>
    /// Passes force, so the hooks and animations run even when Mode already equals mode.
    /// </summary>
    public void EnsureSelected(TMode mode)
    {
        ChangeSelectionOnTap(_labelMap[mode], mode, true);
    }

    private async void ChangeSelectionOnTap(Label selected, TMode mode, bool force = false)
    {
        // Tapping the mode that is already selected does nothing unless force is set.
        if (!force && Equals(ViewModel.Mode, mode))
            return;

        // All option labels share the ModeSelector stack as their parent, so its labels make up
        // the full set of options.
        var selectionArea = ((StackLayout) selected.Parent).Children.OfType<Label>().ToList();
        var unselectedLabels = selectionArea.Where(x => x != selected);
        var selectedLabel = selectionArea.Where(x => x == selected);
        // Distinct stops a view shared by several modes from being faded more than once.
        var modeViews = _valueMap.Keys.Select(_viewMap).Distinct().ToList();

        // Continues as soon as the first of these animations ends; for example, the 100 ms fade to
        // 0.025 opacity can end before the 350 ms colour changes.
        await Task.WhenAny(unselectedLabels.Select(x =>
            {
                x.TextDecorations = selected == x ? TextDecorations.Underline : TextDecorations.None;
                return x.ColorTo(selected.TextColor,
                    selected == x ? Styles.AppColours.Accent : Styles.AppColours.GreyWeb,
                    c => x.TextColor = c,
                    350)!;
            })
            .Concat(modeViews.Select(v => v.FadeTo(0.025, 100))));
        Task.WhenAll(selectedLabel.Select(label =>
        {
            label.TextDecorations = selected == label ? TextDecorations.Underline : TextDecorations.None;
            return label.ColorTo(selected.TextColor,
                selected == label ? Styles.AppColours.Accent : Styles.AppColours.GreyWeb,
                c => label.TextColor = c,
                250);
        })!);

        // The hooks run on either side of the Mode assignment, so callers can act before and after
        // the bound content changes.
        _beforeModeChange?.Invoke(mode);
        ViewModel.Mode = mode;
        _afterModeChange?.Invoke(mode);
        // A 50 ms pause comes before the views fade back to full opacity over 250 ms.
        await Task.Delay(TimeSpan.FromSeconds(0.05));

        Task.WhenAll(modeViews.Select(v => v.FadeTo(1, 250, Easing.SinOut)));
    }

    private Label ModeOption(string title, bool selected)
    {
        return new Label
        {
            Text = title,
            FontSize = 14,
            FontFamily = selected ? FontsRegistration.Bold : FontsRegistration.Regular,
            TextColor = selected ? Styles.AppColours.Accent : Styles.AppColours.GreyWeb,
            TextDecorations = selected ? TextDecorations.Underline : TextDecorations.None
        };
    }

    private View ModeSelector()
    {
        _labelMap = new();

        return new StackLayout
        {
            BackgroundColor = Color.White,
            Spacing = 16,
            Orientation = StackOrientation.Horizontal,
        }.FillExpandHorizontal()
            .Paddings(20, 0, 20, 10)
            .Invoke(stack =>
            {
                foreach (var value in Enum.GetValues(typeof(TMode)).OfType<TMode>())
                {
                    // The starting style of each label comes from the view model's Mode at
                    // construction time.
                    var label = ModeOption(_valueMap[value], Equals(ViewModel.Mode, value))
                        .Invoke(x =>
                        {
                            x.TapGesture(gr =>
                            {
                                // Each command captures the label and value of its own loop pass.
                                gr.Command = new Command(() => ChangeSelectionOnTap(x, value));
                            });
                        });
                    if (_bindValueMap)
                        label.Bind(_valueMap[value]);
                    _labelMap[value] = label;
                    stack.Children.Add(label);
                }
            });
    }
}
