/*
 * Picks the header template for each group in a grouped medication list. Groups of dependants and
 * empty groups get a zero-height header, and every other group gets a blue banner titled with the
 * customer's given name.
 */
using BraraRen.DTO.Medication;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Medication.Models;
using Xamarin.CommunityToolkit;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Medication.Views
{
    public class MedicationsListHeaderDataTemplateSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Only grouped collections keyed by CustomerStubDTO are checked, and any other item
            // falls through to the banner.
            if (item is ObservableGroupedCollection<CustomerStubDTO, MedicationViewModel, string> group)
                if (group.Key is { RelationshipKind: CustomerRelationshipKind.Dependant }
                    || group.Count == 0)
                    return new DataTemplate(() => new BoxView() { BackgroundColor = Color.Red } .Height(0));

            // The label binds to the group's Key, so a given name X reads "X's Medications".
            return new DataTemplate(() =>
            {
                return new ContentView()
                {
                    Content = new Label {                        
                            FontSize = 16, 
                            BackgroundColor = Color.FromHex("#0054A6"), 
                            TextColor = Color.White, 
                            VerticalTextAlignment = TextAlignment.Center}
                            .Padding(24, 8)
                            .Bind("Key", convert: (CustomerStubDTO x) => x.GivenName + "'s Medications")
                }.Padding(-1, 10);

            });
        }
    }
}
