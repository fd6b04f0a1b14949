/*
 * Builds the layout for a single quick fact as a two-column grid. On the left is a tinted square
 * badge showing an icon glyph, and on the right is a title above a description. Each label binds
 * by property name to QuickFact's Icon, Title and Description, so the view shows values only when
 * its BindingContext supplies those properties.
 */
using System.Reactive.Linq;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Scripts.Dialogs.Base;

public class QuickFactView : BaseContentView
{
    public QuickFactView(IStyles styles) : base(styles)

    {
        // The Auto first column takes the badge's width. The Star second column fills the
        // remaining width, so the title and description get whatever space is left after the badge
        // and the 16-unit gap.
        Content = new Grid
            {
                RowDefinitions = Rows.Define(Auto, Auto),
                ColumnDefinitions = Columns.Define(Auto, Star),
                ColumnSpacing = 16,
                Children =
                {
                    new Frame
                    {
                        // The badge spans both rows through Row(0, 2), is fixed at 40 units and is
                        // pinned to the top, so a long description grows downward without moving
                        // the icon.
                        BackgroundColor = Styles.AppColours.SELREFENGrassLight,
                        Content = new Label
                            {
                                FontSize = 18.0
                            }
                            .TextCenter()
                            .Center()
                            .TextColor(styles.AppColours.SELREFENGrass)
                            .Font("fa6-regular")
                            .Bind(Label.TextProperty, nameof(QuickFact.Icon))
                    }.Row(0, 2).Column(0).Top().Size(40),

                    new Label
                        {
                            FontSize = 16.0,
                            TextColor = styles.AppColours.Primary,
                        }.Row(0).Column(1)
                        .Font("Semibold")
                        .Bind(Label.TextProperty, nameof(QuickFact.Title)),

                    new Label
                        {
                            FontSize = 14.0,
                            LineHeight = 1.125
                        }.Row(1).Column(1)
                        .Font("Regular")
                        .Bind(Label.TextProperty, nameof(QuickFact.Description)),
                }
            }.Paddings(0d, 0d, 0d, 10)
        ;
    }
}
