/*
 * Builds a header card from a sky-blue 42-unit badge holding a bold count above a small caption,
 * placed beside two localized lines about the medication having other scripts. The whole layout is
 * built once in the constructor and nothing here reads the Prescription binding context, so the
 * only changing content is the count, which the containing additional-prescriptions view writes
 * after working out the supplies left on the other chains.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using CustomerApi.Shared.DTO.Prescriptions;
using BraraRen.Mobile.Core.Helper;
using BraraRen.Mobile.Core.Localisation;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Scripts.Views;

/// <summary>
/// Badge with a count and caption beside text saying the medication has other scripts. The count
/// label is public so the parent view sets its text.
/// </summary>
public class ScriptGroupAdditionalPrescriptionsHeaderView : ReactiveContentView<Prescription>
{
    /// <summary>
    /// Stays null until SetContent runs and Assign captures the count label, so any reader relies
    /// on the constructor having finished first.
    /// </summary>
    public Label? RepeatsCountLabel;

    /// <summary>
    /// Building the layout here, rather than on binding, ensures the parent's
    /// OnBindingContextChanged finds the count label already assigned when it sets the text.
    /// </summary>
    public ScriptGroupAdditionalPrescriptionsHeaderView()
    {
        SetContent();
    }

    /// <summary>
    /// Auto column for the badge, star column for the text, 14 units apart.
    /// </summary>
    private void SetContent()
    {
        Content = new Grid()
        {
            ColumnSpacing = 14,
        }
            .ColumnDefinitions(Columns.Define(GridLength.Auto, GridLength.Star))
            .Children(
                new Frame()
                    {
                        BackgroundColor = NewColours.SkyBlue,
                        CornerRadius = 6
                    }
                    .Content(new StackLayout()
                        {
                            Spacing = 0,
                        }
                        .Children(
                            new Label()
                                {
                                    TranslationY = 2,
                                    LineHeight = 0,
                                    CharacterSpacing = 0,
                                    TextColor = global::BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.Primary,
                                }
                                .Font("Bold", size: 18)
                                .CenterHorizontal()
                                .Bottom()
                                .Assign(out RepeatsCountLabel)
                                .TextCenter(),
                            new Label()
                                {
                                    TranslationY = -4,
                                    TextColor = global::BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.Primary,
                                }
                                .Font("Semibold", size: 10)
                                .Center()
                                .TextCenter()
                        )
                        .Center()
                    )
                    .Size(42)
                    .Top()
                    .Column(0),
                new StackLayout()
                    {
                        Spacing = 0,
                    }
                    .Children(
                        new Label()
                            {
                                Text = LocalisationHelper.Get(LocalisationResources.OtherScript),
                                TextColor = NewColours.Slate,
                            }
                            .Font(size: 14),
                        new Label()
                            {
                                Text = LocalisationHelper.Get(LocalisationResources.MultipleScript),
                            }
                            .Font("Bold", size: 16)
                    )
                    .Column(1)
            );
    }
}
