/*
 * Builds the setup screen for connecting a script list. Once the view model supplies a summary
 * item, the page lays out an instructions card, a card with every entry from ViewModel.AllOptions,
 * a one-pixel divider and a Next button that runs ContinueCommand. Tapping an option calls
 * ViewModel.OptionSelected, and a watch on SelectedOption then switches the Next button between
 * the secondary and primary styles. The page has no content until SummaryItem is non-null, and
 * each later non-null value rebuilds the whole layout and runs SetBindings again.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using Essential.Interfaces;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using CustomerApi.Shared.DTO.ActiveScriptList;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList;

public class ActiveScriptListActivationNavigationPage : Controls.NavigationPage.BraraRenNavigationPage
{
    public ActiveScriptListActivationNavigationPage() : base()
    {
    }
}

public class ActiveScriptListActivationOptionsPage : SelrefenDetailPage<ActiveScriptListActivationOptionsViewModel>
{
    /// <summary>
    /// Set by Assign inside SetContent, so it is null until the first summary item arrives;
    /// SetBindings depends on that order because it restyles this field.
    /// </summary>
    private Button ContinueButton;
    
    public override Color InnerBackgroundColour => Color.White;

    public ActiveScriptListActivationOptionsPage(
        ActiveScriptListActivationOptionsViewModel viewModel,
        IStyles styles) : base(viewModel, styles)
    {
        SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, "My Script List Set Up");
        
        // The header's back control shows a close glyph and leaves through the view model's pop
        // command.
        TopHeaderBackButtonView.SetGlyph("close");
        TopHeaderBackButtonView.Command = ViewModel.PopCommand;
        
        // ObserveOn uses the synchronization context that is current when the constructor runs, so
        // the layout is built on that context rather than on whichever thread sets SummaryItem;
        // WhereNotNull keeps the page blank until data exists.
        this.WhenAnyValue(x => x.ViewModel.SummaryItem)
            .WhereNotNull()
            .ObserveOn(SynchronizationContext.Current)
            .Subscribe(item =>
            {
                // SetContent must run first because it creates the ContinueButton that SetBindings
                // restyles.
                SetContent(item);
                SetBindings();
            });
    }

    private void SetContent(CustomerAslSummaryItemDTO item)
    {
        var optionList = new StackLayout
        {
            Children =
            {
                new Label
                {
                    // The prompt appears only when the status is exactly "none"; any other status,
                    // including null, leaves an empty label that still keeps its bottom margin of
                    // 8.
                    Text = item.Status == "none" ? "Please choose from one of the following:" : string.Empty,
                    FontSize = 15,
                }.Margins(0, 0, 0, 8),
            }
        };

        // The foreach variable is fresh on each pass, so every touch handler reports the option
        // its view was built for.
        foreach (var option in ViewModel.AllOptions)
        {
            optionList.Children.Add(new AslOptionView(option)
                .Margins(0, 4, 0, 0)
                .WithNativeTouchEffect(() => ViewModel.OptionSelected(option)));
        }

        // Row 0 is star-sized, so the scrolling cards take whatever height the Auto divider and
        // button rows leave, which keeps Next pinned to the bottom.
        var options = new Grid
        {
            RowSpacing = 0,
            RowDefinitions = Rows.Define(
                Star,
                Auto,
                Auto),
            Children =
            {
                new ScrollView
                {
                    BackgroundColor = Styles.AppColours.BackgroundColour,
                    Content =
                        new StackLayout
                        {
                            Children =
                            {
                                new CardView(16)
                                {
                                    Content = new StackLayout
                                    {
                                        Children =
                                        {
                                            new Label{Text = "Connect to My Script List"}.Font("Semibold", 16),
                                            
                                            new Label{ Text = "To connect to your My Script List in the braraRen app, you’ll need an activation code from your pharmacy. You can ask in-store or follow the instructions below." }.Font("Regular", 14).Margins(0, 0, 0, 8),
                                            
                                            new Label{Text = "How to get the activation code:"}.Font("Semibold", 14),
                                            
                                            new Label{Text = "• Request a code from your preferred Hillcrest Chemists pharmacy if listed below."}.Font("Regular", 14),
                                            
                                            new Label{Text = "• Once requested, your pharmacy will initiate the process to set you up with My Script List."}.Font("Regular", 14),
                                            
                                            new Label{Text = "• You may receive a text message to consent to creating your My Script List with the pharmacy where not already existing."}.Font("Regular", 14),
                                            
                                            new Label{Text = "• After providing consent, the pharmacy will provide you with your activation code."}.Font("Regular", 14),
                                        }
                                    }
                                }.Margins(20, 20, 20, 5),

                                new CardView(16)
                                {
                                    Content = optionList
                                }.Margins(20, 5, 20, 20),
                            }
                        }
                }.Row(0),

                new BoxView{BackgroundColor = Color.FromHex("#D7DAD7")}.Height(1).Row(1),

                new ContentView
                {
                    BackgroundColor = Color.White,
                    Content = new Button
                        {
                            Text = "Next",
                            Command = ViewModel.ContinueCommand
                        }
                        .Assign(out ContinueButton)
                        .SetStyle(SelrefenButtonStyle.Secondary)
                        .AsyncWrapped()
                        .Margins(20, 10, 20, 10)
                }.Row(2)
            }
        };

        // Assigning Content replaces any earlier layout, so a new summary item gives a fresh
        // option list and a fresh ContinueButton.
        Content = options;
    }

    private void SetBindings()
    {
        // WhenAnyValue emits the current SelectedOption at once, so an option chosen before this
        // runs turns the button Primary straight away instead of leaving the Secondary style from
        // SetContent.
        this.WhenAnyValue(x => x.ViewModel.SelectedOption)
            .Subscribe(x =>
            {
                if (x != null)
                {
                    ContinueButton.SetStyle(SelrefenButtonStyle.Primary);
                }
                else
                {
                    ContinueButton.SetStyle(SelrefenButtonStyle.Secondary);
                }
            });
    }
}
