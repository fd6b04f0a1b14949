/*
 * Builds the fixed header card for the active script list home screen: two explanatory sections,
 * each ending in an accent-coloured row whose tap is routed to a command on the view's binding
 * context. The only input is the injected styles, which supply the accent colour. Nothing in the
 * view holds state or reacts to data; all text is literal. The card sits inside a 20-unit outer
 * margin, and its children stack vertically.
 */
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList;

/// <summary>
/// BaseContentView takes the styles and exposes them as Styles. The constructor body reads
/// Styles.AppColours.Accent only after the base constructor has run, so the accent colour is
/// available by the time the labels are built.
/// </summary>
public class AslHomeHeaderView : BaseContentView
{
    /// <summary>
    /// Two sections, "why" and "how", each followed by a tappable row. The taps are bound by
    /// command name, so renaming LearnMoreTappedCommand or HowToConnectTappedCommand on the view
    /// model breaks them without a compile error.
    /// </summary>
    public AslHomeHeaderView(IStyles styles) : base(styles)
    {
        // The card wraps a single vertical stack, and Margin(20) applies to the card, not to the
        // stack inside it. Spacing of 2 keeps the lines tight, so visible gaps come only from the
        // 4-unit bottom margins on the body labels and the 16-high BoxView between the two
        // sections.
        Content = new CardView(16)
        {
            Content = new StackLayout
            {
                Spacing = 2,

                Children =
                {
                    new Label
                    {
                        // The headings choose boldness by font family name rather than by
                        // FontAttributes, so the "Bold" family must resolve at runtime. The first
                        // body label sets plain Text, while the second passes its string through
                        // ToFormattedStringFromMarkdownString(14). That conversion is what turns
                        // the asterisk-marked activation code into styled text, and asterisks in
                        // the first body label would show as typed.
                        FontSize = 14,
                        FontFamily = "Bold",
                        Text = "Why connect to My Script List?"
                    },

                    new Label { FontSize = 14, Text = "My Script List allows you to see all your scripts which are available for ordering. This is the same secure list your doctor or pharmacist (with your permission) can access." }
                        .Margins(0, 0, 0, 4),

                    new StackLayout
                    {
                            Orientation = StackOrientation.Horizontal,

                            Children =
                            {
                                new Label
                                {
                                    // The chevron label below shows its icon only through the
                                    // fa6-solid font; in any other font the literal text appears
                                    // instead.
                                    Text = "Learn more",
                                    TextColor = Styles.AppColours.Accent,
                                }
                                    .Font("Semibold", 16)
                                    .CenterVertical(),

                                new Label
                                    {
                                        Text = "chevron-right",
                                        TextColor = Styles.AppColours.Accent
                                    }
                                    .Font("fa6-solid", 14)
                                    .CenterVertical()
                            }
                        }
                        .BindTapGesture(nameof(ActiveScriptListHomeViewModel.LearnMoreTappedCommand)),

                    new BoxView().Height(16),

                    new Label
                    {
                        FontSize = 14,
                        FontFamily = "Bold",
                        Text = "How to connect to My Script List?"
                    },

                    new Label { FormattedText = "You can connect to My Script List with an *activation code* provided by your pharmacist. This can be done in-store or via the braraRen app.  As part of the set-up process you will need to consent to your pharmacy accessing your My Script List.".ToFormattedStringFromMarkdownString(14) }
                        .Margins(0, 0, 0, 4),

                    new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,

                            Children =
                            {
                                new Label
                                {
                                    // The whole horizontal row, text and chevron together, is the
                                    // tap target for the binding below.
                                    Text = "How to connect in-app",
                                    TextColor = Styles.AppColours.Accent,
                                }
                                    .Font("Semibold", 16)
                                    .CenterVertical(),

                                new Label
                                {
                                    Text = "chevron-right",
                                    TextColor = Styles.AppColours.Accent
                                }
                                    .Font("fa6-solid", 14)
                                    .CenterVertical()
                            }
                        }
                        .BindTapGesture(nameof(ActiveScriptListHomeViewModel.HowToConnectTappedCommand))
                }
            }
        }
        .Margin(20);
    }
}
