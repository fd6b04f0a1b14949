/*
 * Card row that shows a dependant's full name in a star-width column, with a right-aligned chevron
 * icon in an auto-width column.
 */
using DynamicData;
using BraraRen.DTO.Shared;
using BraraRen.Mobile.Core.Controls.Card;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.More.Dependants.Dependants;

public class DependantCell : GridCardView
{
    public DependantCell() : base(20)
    {
        Content.ColumnDefinitions = Columns.Define(Star, Auto);
        // The name label binds to the whole binding context as a CustomerStubDTO. Both parts use
        // null-conditional access, so a null context shows a single space.
        Content.Children.AddRange(new View[]
        {
            new Label { FontSize = 16 }
            .Bind<Label, CustomerStubDTO, string>(".", convert: x => $"{x?.GivenName} {x?.Surname}").Column(0),

            new Label { FontSize = 16, Text = "chevron-right", FontFamily = "fa6-solid" }
            .Right()
            .Column(1)
        });
    }
}
