/*
 * Static helpers that build Xamarin.Forms views in code with the Community Toolkit markup
 * extensions, for script-group screens. Every binding is given as a string path, so each view
 * reads its values from whatever BindingContext the caller assigns; nothing here sets that
 * context. MedicationFactoid uses Divider for its separator, while EvolvedButton and
 * ScriptIndicatorsView stand alone.
 */
using System;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using BraraRen.Mobile.Core.Screens.Scripts.ScriptGroupDetail;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Scripts.Views
{
    /// <summary>
    /// Holds no state, so each call returns a fresh view tree that can be placed on any page.
    /// </summary>
    public static class ScriptGroupUiHelpers
    {
        /// <summary>
        /// Builds a titled value row with a divider beneath it; the whole row hides when the bound
        /// value is null.
        /// </summary>
        public static StackLayout MedicationFactoid(
            string title,
            string bindPath,
            Func<object, string> convert = null)
        {
            // The null check is bound twice: on the value label and on the whole stack.
            // Label.IsVisibleProperty is the inherited VisualElement property, so it also works on
            // the StackLayout and hides the title and divider as well. With no converter, a null
            // value becomes an empty string, and anything else uses its ToString result.
            return new StackLayout
                {
                    Spacing = 2,
                    Children =
                    {
                        new Label{Text = title, TextColor = NewColours.Slate, FontSize = 14},
                        new Label
                        {
                            FontSize = 16
                        }
                        .Bind(Label.TextProperty, bindPath, convert: convert ?? (x => x?.ToString() ?? ""))
                        .Bind(Label.IsVisibleProperty, bindPath, convert: (object x) => x != null),

                        Divider()
                    }
                }.Margins(0, 0, 0, 10)
                .Bind(Label.IsVisibleProperty, bindPath, convert: (object x) => x != null);
        }

        /// <summary>
        /// Used inside MedicationFactoid, where the divider's 10-unit top margin sits above the
        /// stack's own 10-unit bottom margin.
        /// </summary>
        public static BoxView Divider()
        {
            // MultiplyAlpha scales Slate's existing alpha. An opaque Slate ends up at 10% opacity,
            // a faint one-unit line.
            return new BoxView
                {
                    BackgroundColor = NewColours.Slate.MultiplyAlpha(0.1f)
                }
                .Height(1)
                .Margins(top: 10);
        }
        
        /// <summary>
        /// Outlined button: white fill, with the text, border and optional icon in the given
        /// colour; the icon is left out when no glyph is passed.
        /// </summary>
        public static View EvolvedButton(
            Color color,
            string text,
            string commandPath,
            string iconGlyph = null)
        {
            // Passing a null parameterPath means only the command is bound and no command
            // parameter is supplied. The font is applied last, so the label text is bold at 12.
            // The button is fixed at 32 units tall with zero padding.
            return new Button
                {
                    ImageSource = iconGlyph == null ? null : new FontImageSource
                    {
                        FontFamily = "fa6-solid",
                        Glyph = iconGlyph,
                        Size = 12,
                        Color = color
                    },
                    Padding = 0,
                    Text = text,
                    TextColor = color,
                    BackgroundColor = Color.White,
                    BorderColor = color
                }.Height(32)
                .BindCommand(commandPath, parameterPath: null)
                .Font(family: "Bold", size: 12);
        }

        /// <summary>
        /// Row of script indicators bound to an IScriptIndicatorDetails context: kind icon and
        /// label, then chart, hidden and reminder glyphs on the right.
        /// </summary>
        public static StackLayout ScriptIndicatorsView()
        {
            // The first two labels start with literal text that the bindings replace. The glyph
            // label is aligned right, and TranslationX nudges it 2 units further. The chart and
            // hidden spans use converters typed to bool, so the IsChartBased and IsAslHidden
            // values must be booleans. Each glyph is followed by two spaces so that adjacent icons
            // stay apart.
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                        {
                            // Placeholder glyph and text that show only until the ScriptKindIcon
                            // and ScriptKind bindings supply values.
                            Text = "qrcode",
                            TextColor = NewColours.AnotherSlate
                        }
                        .Font(family: "fa6-solid", size: 12)
                        .CenterVertical()
                        .Bind(Label.TextProperty, "ScriptKindIcon"),

                    new Label
                        {
                            Text = "Paper script",
                            TextColor = NewColours.AnotherSlate
                        }
                        .Font(family: "Semibold", size: 12)
                        .FillHorizontal()
                        .TextLeft()
                        .CenterVertical()
                        .Bind(Label.TextProperty, "ScriptKind")
                        .Margins(right:16),

                    new Label
                    {
                        FontFamily = "fa6-solid",
                        FontSize = 13,
                        TextColor = NewColours.AnotherSlate,
                        TranslationX = 2
                    }
                    .FormattedText(
                        new Span
                        {
                            FontSize = 13, FontFamily = "fa6-regular"
                        }
                            .Bind(
                                Span.TextProperty, 
                                convert: (bool chart) => chart ? "\uF328  " : "", path: "IsChartBased"),
                        new Span
                        {
                            FontSize = 13, FontFamily = "fa6-regular"
                        }
                            .Bind(
                                Span.TextProperty, 
                                convert: (bool hidden) => hidden ? "\uF070  " : "", path: "IsAslHidden"),
                        new Span
                        {
                            FontSize = 13, Text = "🔔\uFE01  ", FontFamily = "fa6-solid"
                        }
                            .Bind(Span.TextProperty,
                                convert: (IScriptIndicatorDetails vm) =>
                            {
                                // The reminder glyph needs a non-chart script that is either not
                                // ASL or not in an archive group; otherwise the span is empty.
                                return vm is ({
                                    // The reminder span has no path, so its converter receives the
                                    // binding context itself. Property patterns fail on null, so a
                                    // null or non-matching context gives "".
                                    IsAsl: false
                                } or
                                {
                                    // Example: IsAsl true, IsArchiveGroup false, IsChartBased
                                    // false, HasAnyActiveReminders true yields the bell. If both
                                    // IsAsl and IsArchiveGroup are true, the result is "" no
                                    // matter what the reminder state is.
                                    IsArchiveGroup: false
                                }) and
                                {
                                    // Chart-based scripts always get "" here, whatever the
                                    // reminder state. Their chart glyph is already shown by the
                                    // first span.
                                    IsChartBased: false
                                }
                                    ? vm.HasAnyActiveReminders
                                        ? vm.HasAnyActiveReminders
                                            ? "🔔\uFE01  "
                                            : "\uF1F6\uFE01  "
                                        : ""
                                    : "";
                            })
                    ).CenterVertical().Right(),
                }
            };
        }
    }
}
